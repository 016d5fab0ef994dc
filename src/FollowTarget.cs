using UnityEngine;

/// <summary>
/// Keeps the camera at a fixed offset from the target after it has moved each frame.
/// </summary>
public class FollowTarget : MonoBehaviour
{

    [HideInInspector]
    public Transform target;

    public Vector3 offset = new Vector3(0, 3, -8);

    void LateUpdate()
    {
        transform.position = target.position + offset;
    }
}
