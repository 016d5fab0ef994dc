using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour
{
	public Vector3 speed = new Vector3(0.0f, 40.0f, 0.0f);

	// Update is called once per frame
	void Update ()
	{
		// Speed is in degrees per second; scaling by deltaTime keeps the spin independent of frame
		// rate.
		transform.Rotate(speed * Time.deltaTime);
	}
}
