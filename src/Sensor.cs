/*
 * Casts a ray or sphere from a stored local origin along one of six directions relative to the
 * object, and keeps the hit point, normal, distance, collider and transform for getters. A
 * coroutine started in Start repeats the cast after every fixed-update step, and Check may also be
 * called directly. Each cast first resets all results, so a miss leaves nothing stale. Set_Origin
 * takes a world point and stores it in local space, so the origin moves with the object.
 */
using UnityEngine;
using System.Collections;

public class Sensor : MonoBehaviour
{
	// cast options
	public bool calculate_Real_Surface_Normal;
	public bool calculate_Real_Distance;
	
	[SerializeField]private enum Type
	{
		Raycast,
		Spherecast
	}
	
	public bool debug_mode;
	[SerializeField]private Type type;
	public Direction direction;
	
	// casting variables
	public float length = 1.0f;
	public float radius = 0.2f;
	private Vector3 origin = Vector3.zero;
	public LayerMask layermask = 255;
	
	// detection data
	private bool has_detected_hit;
	
	private Vector3 hit_position;
	private Vector3 hit_normal;
	private float hit_distance; 
	
	private Collider hit_collider;
	private Transform hit_transform;
	
	private Vector3 backup_normal;


	private Transform t;
	
	private void Reset_Flags()
	{
		has_detected_hit = false;
		
		hit_position = Vector3.zero;
		// On a miss the normal reports the opposite of the cast direction, e.g. straight up for a
		// downward cast.
		hit_normal = -Get_Direction();
		
		hit_collider = null;
		
		hit_distance = 0.0f;
		
		hit_transform = null;
	}

	void Start()
	{
		t = transform;
		StartCoroutine(Check_Routine());
	}
	
	IEnumerator Check_Routine()
	{
		while(true)
		{
			yield return new WaitForFixedUpdate();
			Check();	
		}
	}

	public enum Direction
	{
		Forward,
		Right,
		Up,
		Backward,
		Left,
		Down,
	}
	
	public void Check()
	{
		Reset_Flags();
		
		RaycastHit hit = new RaycastHit();
		
		Vector3 dir = Get_Direction();
		Vector3 o = t.TransformPoint(origin);
		
		if(debug_mode)
			Debug.DrawRay(o, dir * length, Color.red, Time.fixedDeltaTime*1.01f);
		
		switch(type)
		{
			case Type.Raycast:
				has_detected_hit = Physics.Raycast(o, dir, out hit, length, layermask, QueryTriggerInteraction.Ignore);
				break;
			case Type.Spherecast:
				// The sphere travels only length minus radius, so its far edge reaches at most
				// length from the origin; adding radius back to hit.distance below matches that
				// reach.
				has_detected_hit = Physics.SphereCast(o, radius, dir, out hit, (length - radius), layermask, QueryTriggerInteraction.Ignore);
				break;
			default:
				has_detected_hit = false;
				break;
		}
		
		if(has_detected_hit)
		{
			hit_position 	= hit.point;
			hit_normal 		= hit.normal;
			hit_collider 	= hit.collider;
			hit_transform 	= hit.transform;
			hit_distance 	= hit.distance;
			
			if(type == Type.Spherecast)
				hit_distance += radius;
			
			
			if(type == Type.Spherecast && calculate_Real_Distance)
				hit_distance = Vectorf.Extract_Dot_Vector((o - hit_position), dir).magnitude;
			
			if(type == Type.Spherecast && calculate_Real_Surface_Normal)
			{
				// normal of grounding partially off-colliders 
				if(hit_collider.Raycast(new Ray(hit_position - dir, dir), out hit, 1.5f))
				{
					if(Vector3.Angle(hit.normal, -dir) < 89.0f)
						hit_normal = hit.normal; // close enough
					else
						hit_normal = backup_normal;
				}
				else
				{
					// when to backup when recasting doesn't work
					hit_normal = backup_normal;
				}
				
				backup_normal = hit_normal;
			}
			
		}
	}
	
	private Vector3 Get_Direction()
	{
		switch(direction)
		{
			case Direction.Forward:
				return t.forward;
			case Direction.Right:
				return t.right;
			case Direction.Up:
				return t.up;
			case Direction.Backward:
				return -t.forward;
			case Direction.Left:
				return -t.right;
			case Direction.Down:
				return -t.up;
			default:
				return Vector3.one;
		}
	}
	
	// getters
	public bool Has_Detected_Hit()
	{
		return has_detected_hit;
	}
	
	public float Get_Distance()
	{
		return hit_distance;	
	}
	
	public Vector3 Get_Normal()
	{
		return hit_normal;
	}
	
	public Vector3 Get_Position()
	{
		return hit_position;
	}
	
	public Collider Get_Collider()
	{
		return hit_collider;
	}
	
	public Transform Get_Transform()
	{
		return hit_transform;
	}
	
	// setters
	
	public void Set_Length(float _new_length)
	{
		length = _new_length;
	}
	
	public void Set_Radius(float _new_radius)
	{
		radius = _new_radius;
	}
	
	public void Set_Origin(Vector3 _origin)
	{
		if(t == null)
			t = transform;
		
		origin = t.InverseTransformPoint(_origin);
	}
	
	public void Set_Direction(Direction _direction)
	{
		if(t == null)
			t = transform;
		
		direction = _direction;
	}	
}
