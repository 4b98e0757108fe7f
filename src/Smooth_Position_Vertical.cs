/*
 * Follows the parent but smooths only along the parent's up axis: sideways gaps are removed at
 * once by projection, the height eases toward the parent, and the local offset is reapplied along
 * this object's axes.
 */
using UnityEngine;

public class Smooth_Position_Vertical : MonoBehaviour {

	public float speed = 10.0f;

	Vector3 current_position;
	Vector3 local_offset;
	
	void Start () {
	
		current_position = transform.parent.position;
		
		local_offset = transform.localPosition;
	}
	
	void LateUpdate () {
	
		Vector3 actual_position = transform.parent.position;
		
		current_position = NearestPointOnLine(transform.parent.position, transform.parent.up, current_position);
		
		current_position = Vector3.Lerp(current_position, actual_position, Time.deltaTime * speed);
		
		transform.position = current_position;
		transform.position += transform.forward * local_offset.z;
		transform.position += transform.right * local_offset.x;
		transform.position += transform.up * local_offset.y;
	}
	
	
	/// <summary>
	/// Projects point onto the line: with origin zero and direction (0,2,0) normalized to (0,1,0),
	/// the point (3,5,0) gives (0,5,0).
	/// </summary>
	public static Vector3 NearestPointOnLine(Vector3 line_origin, 
    Vector3 line_direction, 
    Vector3 point)
	{
		if(line_direction.sqrMagnitude != 1)
		{
			line_direction.Normalize();
		}
		
	    var v = point - line_origin;
	    var d = Vector3.Dot(v, line_direction);
	    return line_origin + line_direction * d;
	}

	
}
