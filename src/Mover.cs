/*
 * Holds a rigidbody character at a rest height above the ground. Its box, sphere or capsule
 * collider is shrunk to leave a step gap at the bottom, and a downward Sensor cast from the
 * collider center measures the ground. Set_Velocity writes the velocity and then runs Check, which
 * reads the sensor, averages recent ground normals, judges grounded against slope_limit and adds a
 * spring velocity along up toward the rest height. In the editor outside play mode, Update
 * reapplies collider sizes every frame, and Set_Height and Set_Ratio do the same at run time. It
 * expects a Sensor on the same object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Mover : MonoBehaviour
{
	// References
	private BoxCollider		_box_collider;
	private SphereCollider	_sphere_collider;
	private CapsuleCollider	_capsule_collider;
	
	// Grounding check
	private bool 	is_grounded;
	private bool	has_ground_contact;

	private Collider	                        hit_collider;

	private Vector3[] normals;
	private Collider _collider;
	private Rigidbody _rigidbody;
	private Transform _transform;
	private Sensor sensor;

	// Collider Settings

	public LayerMask layer_mask;

	[Range(0.0f, 1.0f)]
	public float step_height_ratio			= 0.25f;

	public float collider_height			= 2.0f;
	public float collider_thickness			= 1.0f;
	public Vector3 collider_offset			= Vector3.zero;

	[Range(0.0f, 90.0f)]public float	
						slope_limit			= 30.0f;

	// Surface Calculations
	private	Vector3		ground_normal = Vector3.zero;
	private	Vector3		hit_point = Vector3.zero;
	
	public float min_repel_strength = 2.0f;
	public float max_repel_strength = 30.0f;

	public float	max_speed				= 20.0f;

	// Options and stuff
	public bool 	check_negative_steps	= true; // check if it is grounded while falling down, maybe only check for step below ground, e.g. when running down a stair

	
	// Normals stuff
	public int normals_length = 4;

	void Awake()
	{
		Setup();
		normals = new Vector3[normals_length];
	}

	void Reset()
	{
		Setup();
	}
	
	void Setup()
	{
		_collider 			= GetComponent<Collider>();
		_rigidbody 			= GetComponent<Rigidbody>();
		_transform 			= GetComponent<Transform>();
		
		// Collider - must have collider of one of those
		_box_collider 		= GetComponent<BoxCollider>();
		_sphere_collider 	= GetComponent<SphereCollider>();
		_capsule_collider 	= GetComponent<CapsuleCollider>();
		
		Recalibrate_Sensor();
	}

	void Update()
	{
		if(Application.isEditor && !Application.isPlaying)
		{
			Change_Collider_Options();
		}
	}
	
	void Change_Collider_Options()
	{
		if(_box_collider)
		{
			Vector3 size = Vector3.zero;
			size.x = collider_thickness;
			size.z = collider_thickness;
			
			_box_collider.center = collider_offset;
			// The box covers only the upper part: height 2 and ratio 0.25 give a 1.5 tall box
			// raised by 0.25, leaving a 0.5 gap below it for steps.
			size.y = collider_height * (1.0f - step_height_ratio);
			
			_box_collider.size = size;

			_box_collider.center = _box_collider.center + new Vector3(0.0f, step_height_ratio*collider_height/2.0f, 0.0f);
		}
		
		if(_sphere_collider)
		{
			_sphere_collider.radius = collider_height/2.0f;
			_sphere_collider.center = collider_offset;
			
			_sphere_collider.center = _sphere_collider.center + new Vector3(0.0f, step_height_ratio*_sphere_collider.radius, 0.0f);
			_sphere_collider.radius *= (1.0f - step_height_ratio);
		}
		
		if(_capsule_collider)
		{
			_capsule_collider.height = collider_height;
			_capsule_collider.center = collider_offset * collider_height;
			_capsule_collider.radius = collider_thickness/2.0f;
			
			_capsule_collider.center = _capsule_collider.center + new Vector3(0.0f, step_height_ratio*_capsule_collider.height/2.0f, 0.0f);
			_capsule_collider.height *= (1.0f - step_height_ratio);

			// A capsule's radius cannot exceed half its height; e.g. height 2 at ratio 0.5 becomes
			// 1, capping the radius at 0.5.
			if(_capsule_collider.height/2.0f < _capsule_collider.radius)
				_capsule_collider.radius = _capsule_collider.height/2.0f;
		}
		
		Recalibrate_Sensor();
	}
	
	void Recalibrate_Sensor()
	{
		// setup the sensor
		if(sensor == null)
			sensor = GetComponent<Sensor>();
		
		sensor.Set_Origin(Get_Collider_Center());

		sensor.Set_Direction(Sensor.Direction.Down);

        // Calculate needed detection-length
        float sensor_length = 0;

        // Reach is half the shortened collider, plus one step gap to the rest height, plus one
        // more gap of slack: height 2 and ratio 0.25 give 0.75 + 0.5 + 0.5 = 1.75.
        sensor_length += collider_height * (1.0f - step_height_ratio) * 0.5f;
        sensor_length += collider_height* step_height_ratio;
        sensor_length += collider_height * step_height_ratio; // for high speed falling

        sensor.Set_Length(sensor_length * 1.001f); // to prevent floating inaccuracies and such
	}
	
	
	Vector3 Get_Collider_Center()
	{
		if(_collider == null)
			Setup();
		
		return _collider.bounds.center;
	}
	
	void Check() // called through FixedUpdate
	{		
		if(sensor == null)
			sensor = GetComponent<Sensor>();

		sensor.Check();

		if(!sensor.Has_Detected_Hit())
		{
			On_No_Ground_Contact();
			return; // early out
		}

		float current_height = sensor.Get_Distance();
		
		ground_normal = sensor.Get_Normal();
		
		hit_collider = sensor.Get_Collider();

		hit_point = sensor.Get_Position();

		
		Add_Normal(ground_normal);
		ground_normal = Get_Average_Normal();
		
		Visualize_Normals();
		
		has_ground_contact = true;

		// Grounded uses the averaged normal, so one odd hit among the recent ones is softened.
		is_grounded = Vector3.Angle(ground_normal, _transform.up) < slope_limit;

		float force = 0.0f;
        // These are distances from the collider center: the collider bottom, the rest height one
        // step gap lower, and a further gap below that. Height 2 and ratio 0.25 give 0.75, 1.25
        // and 1.75.
        float force_height = collider_height * (1.0f - step_height_ratio) * 0.5f;
        float corrector_height = force_height + collider_height * step_height_ratio; // should be the exact normal distance
        float correction_height = corrector_height + collider_height * step_height_ratio;   // for correcting when velocity forces character in the air

        float instant_force = 0.0f;

        // Below rest height the push is upward, rising from 0 at corrector_height to 1 at
        // force_height or nearer. Past rest height, and only when check_negative_steps is set, a
        // downward pull grows to -1 at correction_height. instant_force is the exact gap to the
        // rest height.
        if(current_height < corrector_height)
        {
            force = Mathf.InverseLerp(corrector_height, force_height, current_height);
            instant_force = corrector_height - current_height;
        }
		else
        {
            if(current_height > corrector_height && check_negative_steps) // the height is clamped to surface by higher force
            {
                force = -Mathf.InverseLerp(corrector_height, correction_height, current_height);
                instant_force = corrector_height - current_height;
            }
        }

		
		// also change the strength according to current velocity
		float proj = Vectorf.Remove_Dot_Vector(_rigidbody.velocity, _transform.up).magnitude;
		
		float inbetween_value = Mathf.InverseLerp(0.0f, max_speed, proj);
		
		float spring_strength = Mathf.Lerp(min_repel_strength, max_repel_strength, inbetween_value);

		// If one step of the spring would overshoot the rest height, the added velocity instead
		// covers exactly instant_force within one fixed step.
		if(Mathf.Abs(force * spring_strength * Time.fixedDeltaTime) > Mathf.Abs(instant_force))
		{
			_rigidbody.velocity += (_transform.up) * (instant_force) / Time.fixedDeltaTime;
		}
		else
		{
			_rigidbody.velocity += (_transform.up) * (force * spring_strength);
		}
	}
	
	void On_No_Ground_Contact()
	{
		is_grounded = false;
		has_ground_contact = false;
		
		ground_normal = Vector3.zero;
		
		hit_collider = null;
		
		hit_point = Vector3.zero;
		
		Clear_Normals();
	}
	
	void Add_Normal(Vector3 _normal)
	{
		// Shifts older normals one slot toward the end and drops the last, so index 0 always holds
		// the newest.
		for(int i = normals_length-1; i > 0; i--)
			normals[i] = normals[i - 1];
		normals[0] = _normal;
	}

	void Clear_Normals()
	{
		for(int i = 0; i < normals_length; i++)
		{
			normals[i] = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Averages the non-zero stored normals: none gives zero, one is returned as is, and more are
	/// summed and normalized, e.g. (0,1,0) and (1,0,0) give about (0.71,0.71,0).
	/// </summary>
	Vector3 Get_Average_Normal()
	{
		Vector3 a = Vector3.zero;
		int max = 0;
		
		for(int i = 0; i < normals_length; i++)
		{
			if(normals[i] == Vector3.zero)
				continue;
			
			max++;
			
			a += normals[i];
		}
		
		if(max == 0)
			return Vector3.zero;
		if(max == 1)
			return a;
		
		return a.normalized;
	}
	
	void Visualize_Normals()
	{
	}
	// Public methods
	
	// Velocity

	public void Set_Velocity(Vector3 v)
	{
		_rigidbody.velocity = v;
		Check();
	}
	
	// Grounding check
	
	public bool Is_Grounded()
	{
		return is_grounded;
	}
	
	public bool Has_Ground_Contact()
	{
		return has_ground_contact;
	}

	// Options and stuff

	public void Set_Check_For_Negative_Steps(bool b)
	{
		check_negative_steps = b;
	}
	
	public void Set_Height(float new_height)
	{
		if(collider_height == new_height)
			return;
		
		collider_height = new_height;
		Change_Collider_Options();
	}
	
	public void Set_Ratio(float new_ratio)
	{
		new_ratio = Mathf.Clamp(new_ratio, 0.0f, 1.0f);
		step_height_ratio = new_ratio;
		Change_Collider_Options();
	}

	// getters

	public Vector3 Get_Ground_Normal()
	{
		return ground_normal;
	}

	public Vector3 Get_Ground_Point()
	{
		return hit_point;
	}

	public Collider Get_Ground_Collider()
	{
		return hit_collider;
	}
}
