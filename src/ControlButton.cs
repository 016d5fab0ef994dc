using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A touch button that is pressed while a pointer holds it down.
/// </summary>
public class ControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    [HideInInspector]
    public bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }
}
