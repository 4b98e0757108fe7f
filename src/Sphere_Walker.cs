/*
 * Walks along the child Rotate_Around_Axis's forward and right axes from input, then turns so up
 * points away from center and snaps onto a sphere of radius distance_to_center; holding Space
 * skips the turn and the snap.
 */
using UnityEngine;

public class Sphere_Walker : MonoBehaviour {

	public Transform center;
	public float movement_speed = 10.0f;
	public float distance_to_center = 5.0f;
	
	Rotate_Around_Axis rot;
	
	public bool active = true;
	
	// Use this for initialization
	void Start () {
	
		rot = GetComponentInChildren<Rotate_Around_Axis>();
	}
	
	// Update is called once per frame
	void Update () {
	
		Vector3 direction = Vector3.zero;
		direction += rot.transform.forward * movement_speed * Input.GetAxis("Vertical");
		direction += rot.transform.right * movement_speed * Input.GetAxis("Horizontal");
		
		transform.position += direction * Time.deltaTime;
		
		Vector3 direction_to_gravity = (center.position - transform.position);
		direction_to_gravity.Normalize();
		
		if(Input.GetKey(KeyCode.Space))
		{
			return;
		}
		
		// Rotating forward by the same turn that moves up keeps the heading while the object
		// stands on the surface.
		Quaternion q = Quaternion.FromToRotation(transform.up, -direction_to_gravity);
		transform.rotation = Quaternion.LookRotation(q * transform.forward, -direction_to_gravity);
		
		
		direction_to_gravity *= distance_to_center;
		transform.position = center.position - direction_to_gravity;
	}
}
