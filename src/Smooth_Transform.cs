/*
 * Makes this object trail its parent with frame-rate independent exponential smoothing of position
 * and, optionally, rotation, reapplying the local offsets captured in Awake along its own axes.
 * keep_rotation freezes rotation at the last smoothed value.
 */
using UnityEngine;

public class Smooth_Transform : MonoBehaviour {

	Transform target;
	
	public float k = 20;
	
	public bool smooth_position = true;
	public bool smooth_rotation  = false;
	public bool keep_rotation = false;
	
	Vector3 oldPosition;
	Quaternion oldRotation;
	
	Vector3 position_offset;
	Quaternion rotation_offset;
	
	// Use this for initialization
	void Awake () {
		target = transform.parent;
		
		oldPosition	= target.position;
		oldRotation	= transform.rotation;
		
		position_offset = transform.localPosition;
		rotation_offset = transform.localRotation;
	}
	
	public bool useSmoothedDeltaTime;
	
	void Update(){
		Smooth();
	}
	
	
	void LateUpdate(){
	}
	
	public void Reset()
	{
		transform.localPosition = position_offset;
		// Snaps this object to its captured local offset and restarts the smoothed position from
		// that spot minus the offset.
		oldPosition = transform.position - position_offset;
	}
	
	public void Smooth()
	{
		float dt = Time.deltaTime;
		
		if(useSmoothedDeltaTime){
			dt = Time.smoothDeltaTime;
		}
		
		if(smooth_position)
		{
			// The factor is 1 - exp(-k*dt): with k at 20 and dt at 0.016 it is about 0.27, so the
			// gap shrinks at the same rate per second whatever the frame rate.
			oldPosition = Vector3.Lerp(oldPosition,target.position,
				1 - Mathf.Exp(-k * dt) );
			transform.position = oldPosition;
			transform.position += transform.up * position_offset.y;
			transform.position += transform.forward * position_offset.z;
			transform.position += transform.right * position_offset.x;
		}
		
		
		if(smooth_rotation && !keep_rotation)
		{
			oldRotation = Quaternion.Lerp(oldRotation,
				target.rotation,
				1 - Mathf.Exp(-k * dt));
			transform.rotation = oldRotation;
			transform.rotation *= rotation_offset;
		}
		if(keep_rotation){
			transform.rotation = oldRotation;
		}
	}
}
