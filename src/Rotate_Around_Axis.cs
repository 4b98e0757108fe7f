using UnityEngine;

public class Rotate_Around_Axis : MonoBehaviour {

	float x_rot = 0.0f;
	float y_rot = 0.0f;
	
	public float turn_speed = 10.0f;
	public float x_limit = 60.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		// Subtracted so moving the mouse up tilts the view upward.
		x_rot -= Input.GetAxis("Mouse Y") * turn_speed;
		y_rot += Input.GetAxis("Mouse X") * turn_speed;
		
		// Only pitch is limited; yaw keeps adding up without wrapping.
		x_rot = Mathf.Clamp(x_rot, -x_limit, x_limit);
		
		transform.localRotation = Quaternion.Euler(new Vector3(x_rot, y_rot, 0.0f));
	}
}
