/*
 * Turns each object entering this trigger, through its Rigidbody, over rotate_duration seconds so
 * its up matches gravity_direction's up: Rotate_Routine computes the end rotation, interpolates
 * toward it each frame, then sets it exactly.
 */
using UnityEngine;
using System.Collections;

public class Rotate_Objects : MonoBehaviour {

	public Transform gravity_direction;
	public float rotate_duration = 1f;
	
	void Start () {
	
	}

	void Update () {
	
	}

	void OnTriggerEnter(Collider col)
	{
		StartCoroutine( Rotate_Routine(col.transform, gravity_direction.up) );
	}
    void OnTriggerExit(Collider col)
	{
	}
	void Rotate_Transform(Transform t, Vector3 direction)
	{
		t.rotation = Quaternion.LookRotation(t.forward, direction);
	}
	IEnumerator Rotate_Routine(Transform t, Vector3 target_direction)
	{
		Rigidbody rigid = t.GetComponent<Rigidbody>();
		target_direction.Normalize();
		
		bool upside_down = false;
		// When the target is more than 90 degrees from up, the end rotation uses a 180 degree turn
		// about the child OrbitCamera's facing direction plus q's counter rotation.
		if(Vector3.Dot(t.up, target_direction) < -0.001f)
		{
			upside_down = true;
		}
		
		Quaternion q = Quaternion.FromToRotation(t.up, target_direction);
		print(Vector3.Dot(t.up, target_direction));
		
		float start_time = Time.time;
		Quaternion start_rotation = t.rotation;
		Quaternion end_rotation = q * t.rotation;
		if(upside_down)
		{
			Vector3 facing_direction =  t.GetComponentInChildren<OrbitCamera>().GetFacingDirection();
			Quaternion q2 = Get_Counter_Rotation(q);
			
			Quaternion cam_difference = Quaternion.AngleAxis( 180 , facing_direction );
			
			end_rotation = cam_difference * t.rotation;
			end_rotation = q2 * end_rotation;
			
		}
		
		while(Time.time - start_time <= rotate_duration)
		{
			// Clamped to 0..1, so a duration of 1 with 0.25 s elapsed gives 0.25.
			float ratio = Mathf.InverseLerp(0, rotate_duration, (Time.time - start_time));	
		
			rigid.MoveRotation( Quaternion.Lerp(start_rotation, end_rotation, ratio) );
				
			
			yield return null;
		}
		
		rigid.MoveRotation( end_rotation );
		
	}
    
    /// <summary>
    /// Returns q with a 180 degree turn about its own axis removed, so 170 degrees about an axis
    /// becomes -10 degrees about that axis.
    /// </summary>
    Quaternion Get_Counter_Rotation(Quaternion q)
    {
        Vector3 axis;
        float angle;
        q.ToAngleAxis(out angle, out axis);
        Quaternion rot180 = Quaternion.AngleAxis(Mathf.Sign(angle) * 180, axis);
        
        return q * Quaternion.Inverse(rot180);
    }
}
