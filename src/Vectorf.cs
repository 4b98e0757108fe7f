/*
 * Static vector helpers for measuring, removing or extracting the part of a vector along a
 * direction, for signed angles, and for turning a vector by the rotation between two axes.
 */
using UnityEngine;

public class Vectorf : MonoBehaviour {

	public static float Get_Signed_Angle(Vector3 a, Vector3 b, Vector3 plane_normal)
	{
		float angle = Vector3.Angle(a, b);
		// The angle is unsigned, so the sign comes from whether a×b points along plane_normal: a
		// (1,0,0), b (0,0,1) and normal up give cross (0,-1,0), so the result is -90.
		float sign = Mathf.Sign(Vector3.Dot (plane_normal, Vector3.Cross (a, b)));
		
		return angle * sign;
	}
	
	public static float Get_Dot_Amount_From_Vector(Vector3 v, Vector3 direction)
	{
		// Normalizes only a non-unit direction, so the result is the signed length of v along it;
		// e.g. v (0,3,4) with direction (0,2,0) gives 3.
		if(direction.sqrMagnitude != 1)
			direction.Normalize();
		return Vector3.Dot(v, direction);
	}
	
	public static Vector3 Remove_Dot_Vector(Vector3 v, Vector3 direction)
	{
		if(direction.sqrMagnitude != 1)
			direction.Normalize();
		float amount = Vector3.Dot(v, direction);
		v -= direction * amount;
		
		return v;
	}
	
	public static Vector3 Extract_Dot_Vector(Vector3 vector, Vector3 direction)
	{
		if(direction.sqrMagnitude != 1)
			direction.Normalize();
		float amount = Vector3.Dot(vector, direction);
		
		return direction * amount;
	}
	
	public static Vector3 RotateVectorOntoPlane(Vector3 v, Vector3 normal, Vector3 up)
	{
		Quaternion	q = Quaternion.FromToRotation(up, normal);
		v = q * v;
		return v;
	}
	
	public static Vector3 ProjectPointOntoLine(Vector3 line_position, Vector3 line_direction, Vector3 point)
	{
		Vector3 direction_to_point = point - line_position;
		
		float dot = Vector3.Dot(direction_to_point, line_direction);
		
		return line_position + (line_direction * dot);
	}

}
