/*
 * Moves and turns this object from input in FixedUpdate, while interpolated_transform eases
 * between the previous and current physics poses each rendered frame. Reset runs at the end of
 * every FixedUpdate, records both poses and zeroes the timer that Update uses for the blend.
 */
using UnityEngine;

public class Simple_Interpolation_Test : MonoBehaviour {

	public Transform interpolated_transform;
	
	Vector3 oldPosition;
	Vector3 newPosition;
	
	Quaternion oldRotation;
	Quaternion newRotation;
	
	float passed_time;
	
	
	public float movement_speed = 10;
	public float turn_speed = 300;

	public float physics_time_step = 0.02f;

	// Use this for initialization
	void Start () {
		
		oldPosition	= this.transform.position;
		newPosition = this.transform.position;
		
		oldRotation = this.transform.rotation;
		newRotation = this.transform.rotation;
		
		Time.fixedDeltaTime = physics_time_step;
	}
	
	// Update is called once per frame
	void Update () {
		
		passed_time += Time.deltaTime;
		
		// The blend is time since the last physics step over fixedDeltaTime: with a 0.02 step,
		// 0.01 s gives the midpoint, and Lerp clamps at 1 to hold the latest pose.
		interpolated_transform.position = Vector3.Lerp(
			oldPosition, newPosition,
			passed_time / Time.fixedDeltaTime
			);
		
		interpolated_transform.rotation = Quaternion.Slerp(
			oldRotation, newRotation,
			passed_time / Time.fixedDeltaTime
			);
	}
	void FixedUpdate()
	{
		
		this.transform.position +=
			Vector3.forward * Time.deltaTime * movement_speed * Input.GetAxis("Vertical");
		this.transform.position +=
			Vector3.right * Time.deltaTime * movement_speed * Input.GetAxis("Horizontal");
		
		Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		
		if(direction != Vector3.zero)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so this turns at turn_speed
			// degrees per second.
			this.transform.rotation = Quaternion.RotateTowards(
				this.transform.rotation,
				Quaternion.LookRotation(direction, Vector3.up) ,
				turn_speed * Time.deltaTime
				);
		}
		
		
		
		Reset();
	}
	
	void Reset()
	{
		oldPosition	= interpolated_transform.position;
		newPosition = this.transform.position;
		
		oldRotation = interpolated_transform.rotation;
		newRotation = this.transform.rotation;
		
		passed_time = 0;
	}
}
