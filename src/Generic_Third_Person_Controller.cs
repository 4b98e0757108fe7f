/*
 * Moves a third-person character. Each fixed step runs a small state machine, builds speed from
 * input along camera-relative axes, and adds momentum shaped by gravity, slope sliding, jumps and
 * friction. It then passes the total to a RigidbodyMover or Sphere_Caster, whichever is present.
 * Update turns the camera and the animator's model toward the horizontal part of that speed and
 * sets animator parameters. savedSpeed keeps the latest fixed-step total for Update and for the
 * state changes on leaving the ground or jumping. Ground queries ask the mover side first, then
 * the caster.
 */
using UnityEngine;

public class Generic_Third_Person_Controller : MonoBehaviour
{
	[SerializeField] private Horizontal_Movement		_horizontal_movement;
	[SerializeField] private Vertical_Movement			_vertical_movement;
	[SerializeField] private Camera_Movement			_camera_movement;

	[System.Serializable]
	private class Horizontal_Movement
	{
		public float 	walk_speed 				= 1.3f;
		public float 	sprint_speed 			= 13.0f;
		public float 	sprint_acceleration		= 2.0f;
	}

	[System.Serializable]
	private class Vertical_Movement
	{
		[Range(0.0f, 1.0f)]public float	airControl 					= 0.3f;
		[Range(0.0f, 1.0f)]public float	airMovementScale			= 0.8f;
		public float 					jumpSpeed 					= 10.0f;
		public float 					jumpDuration 				= 0.3f;
		public float 					gravity 					= 30.0f;
		[Range(0.0f, 100.0f)]public float slide_speed				= 10.0f;
	}

	[System.Serializable]
	private class Camera_Movement
	{
		[HideInInspector]
		public Vector3	last_movement;
		public bool 	rotate_camera_toward_movement 				= true;
		public float 	turn_speed 									= 75.0f;
		public float 	adaption_speed 								= 10.0f;
	}

	public enum State
	{
		grounded,
		loosely_grounded,
		falling,
		jumping
	}

	private float 		currentMovementSpeed;
	private Vector3 	lastPosition			= Vector3.zero;

	/// <summary>
	/// Velocity kept across fixed steps, unlike the input part of speed, which is rebuilt every
	/// step; gravity, jumps and Add_Momentum act on it.
	/// </summary>
	public Vector3 		momentum				= Vector3.zero;
	public float 		airFriction				= 2.0f; // how fast the body slows down when in the air and not pushing a key
	public float 		groundFriction			= 80.0f; // how fast the body slows down when on the ground and not pushing a key

	private Vector3		cliffPush				= Vector3.zero; // to have the body still move, even when it is supposedly falling

	public bool 		useGroundNormal			= true;

	private float 		jumpStartTime;
	public State 		state					= State.falling;
 
	private OrbitCamera cam;
	private RigidbodyMover	mover;
	private Sphere_Caster	caster;
	
	private Detection_Trigger 	detection;

	private Animator 	animator;

	private Vector3 	savedSpeed				= Vector3.zero; // used to save the current speed when leaving the ground

	// you can use this to continue flinging the entity around
	public void Add_Momentum(Vector3 v, bool replace)
	{
		if(replace)
			momentum = Vector3.zero;
		momentum += v;
	}

	/// <summary>
	/// damping is a lerp fraction toward zero applied before v is added: 0 keeps the old momentum,
	/// 1 drops it like replace, and 0.5 halves it.
	/// </summary>
	public void Add_Momentum(Vector3 v, float damping)
	{
		momentum = Vector3.Lerp(momentum, Vector3.zero, damping);
		momentum += v;
	}

	void Update()
	{
		// Only the part of the last speed perpendicular to the body's up drives camera turning,
		// animation speed and facing.
		Vector3 s = Vectorf.Remove_Dot_Vector(savedSpeed, transform.up);
		float s_scale = 1.0f;

		if(s != Vector3.zero)
		{
			float t = _camera_movement.turn_speed; // base turndir speed
			// Turn rate scales with speed relative to sprint_speed, e.g. speed 6.5 with
			// sprint_speed 13 turns the camera at half turn_speed; above sprint_speed it clamps
			// to full.
			s_scale = Mathf.InverseLerp(0.0f, _horizontal_movement.sprint_speed, s.magnitude);
			t *= s_scale;
			
			if(cam && _camera_movement.rotate_camera_toward_movement)
				cam.RotateTowardsDirection(s.normalized, t);
		}
		
		_camera_movement.last_movement = s; // keep around the last movement vector
		
		if(animator)
		{
			animator.SetBool("is_grounded", Has_Ground_Contact());
			animator.SetFloat("current_speed", s.magnitude);

			animator.SetBool("is_jumping", state == State.jumping);

			animator.SetFloat("current_vertical_speed", Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()));
		}
		
		// rotate model towards facing direction
		float adaption = 400.0f;
		// Under 5% of sprint speed the rotation step is zero, so the model keeps its facing;
		// otherwise it turns at up to 400 degrees per second.
		if(s_scale < 0.05f)
			adaption = 0.0f;

		if(s.normalized != Vector3.zero)
		if(animator)
			animator.transform.rotation = Quaternion.RotateTowards(animator.transform.rotation, Quaternion.LookRotation(s.normalized, GetUpVector()), adaption * Time.deltaTime);

		
	}


	void Start ()
	{
		cam = GetComponentInChildren<OrbitCamera>();
		mover = GetComponent<RigidbodyMover>();
		caster = GetComponent<Sphere_Caster>();
		
		detection = GetComponentInChildren<Detection_Trigger>();
		
		animator = GetComponentInChildren<Animator>();

		currentMovementSpeed = _horizontal_movement.walk_speed;
	}
	
	void FixedUpdate ()
	{
		HandleState();

		Vector3 speed = Vector3.zero;

		// Speed eases toward sprint_speed only while grounded with sprint held, and back toward
		// walk_speed otherwise; e.g. sprint_acceleration 2 with a 0.02 step closes 4% of the gap
		// per step.
		if(state == State.grounded && Input.GetAxisRaw("Sprint") > 0.0f)
			currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, _horizontal_movement.sprint_speed, Time.deltaTime * _horizontal_movement.sprint_acceleration);
		else
			currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, _horizontal_movement.walk_speed, Time.deltaTime * _horizontal_movement.sprint_acceleration);

		float m = currentMovementSpeed;

		// In the air or while jumping, input is scaled down, e.g. sprint 13 times airControl 0.3
		// gives 3.9.
		if(!Is_Grounded() || state == State.jumping)
			m *= _vertical_movement.airControl;

		speed += (Input.GetAxis("Horizontal") * m) * GetRightVector();
		speed += (Input.GetAxis("Vertical") * m) * GetForwardVector();

		if(!Is_Grounded())
		{
			// Contact without being grounded, such as on an edge or a steep face, pushes momentum
			// along the surface away from up at slide_speed per second instead of applying
			// gravity.
			if(Has_Ground_Contact()) // just for edges
			{
				momentum -= Vector3.ProjectOnPlane(GetUpVector(), GetGroundNormal()) * _vertical_movement.slide_speed * Time.deltaTime;
			}
			else // apply gravity
			{
				momentum -= GetUpVector() * _vertical_movement.gravity * Time.deltaTime;
			}
		}
		else
		{
			// On ground only a downward part of momentum is removed, so falls stop on landing
			// while upward momentum stays.
			if(Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) < 0.0f)
				momentum = Vectorf.Remove_Dot_Vector(momentum, GetUpVector());
		}

		// During a jump, vertical momentum is reset to jumpSpeed every step, so the body rises at
		// a steady rate until the state changes.
		if(state == State.jumping)
		{
			momentum = Vectorf.Remove_Dot_Vector(momentum, GetUpVector());
			momentum += GetUpVector() * _vertical_movement.jumpSpeed;
		}

		float f = airFriction;
		if(Is_Grounded() && state != State.jumping)
			f = groundFriction;

		momentum = ApplyFriction(momentum, f, Time.deltaTime);

		cliffPush = ApplyFriction(cliffPush, f, Time.deltaTime);

		speed += momentum;
		speed += cliffPush;

		if(mover)
			mover.SetSpeed(speed);

		if(caster)
		{
			caster.Set_Check_For_Negative_Steps(!(state == State.jumping));
			caster.Set_Velocity(speed);
		}

		// update color 
		Change_Color();
		
		savedSpeed = speed;
	}

	void Change_Color()
	{
	}

	void HandleState()
	{
		switch(state)
		{
			case State.grounded:
				bool loosely_grounded;
		
				if(Is_Grounded())
					loosely_grounded = false;
				else
					loosely_grounded  = Has_Ground_Contact();
				
				// Program is using a collider which is leaving the ground
				if(!Has_Ground_Contact())
				{
					state = State.falling; 
					
					// Leaving the ground turns the last speed, scaled by airMovementScale, into
					// cliffPush, so the body keeps moving off a ledge until friction decays it.
					cliffPush = savedSpeed * _vertical_movement.airMovementScale;
				}
		
				// Tested after the ground-loss check, so a held jump overrides a switch to falling
				// in the same step.
				if(Input.GetAxisRaw("Jump") > 0.3f)
				{
					state = State.jumping;
					Start_Jump();
				}
				break;
				
			case State.loosely_grounded:
				break;
				
			case State.falling:
				// Landing needs both a walkable slope and contact; contact alone stays falling,
				// where the slide branch in FixedUpdate applies.
				if(Is_Grounded() && Has_Ground_Contact())
				{
					state = State.grounded;
				}
				else if(!Is_Grounded() && Has_Ground_Contact())
				{
				}
				
				break;
				
			case State.jumping:
				// A jump ends after jumpDuration or as soon as the jump axis reads zero, so an
				// early release gives a lower jump.
				if(Time.time - jumpStartTime > _vertical_movement.jumpDuration)
				{
					state = State.falling;
				}
		
				// if not holding the jump button, stop jumping
				if(Input.GetAxisRaw("Jump") == 0.0f)
				{
					state = State.falling;
				}
		
				break;
		}		
	}

	void Start_Jump()
	{
		print("Jump start: " + Time.time);
		jumpStartTime = Time.time;
		
		// The horizontal part of the last speed, scaled by airMovementScale, replaces all
		// momentum; vertical speed comes from the jumping branch in FixedUpdate.
		Add_Momentum(Vectorf.Remove_Dot_Vector(savedSpeed, GetUpVector()) * _vertical_movement.airMovementScale, true);

		if(animator)
			animator.SetTrigger("jump");
	}

	bool Has_Ground_Contact()
	{
		if(mover)
			return detection.Is_Colliding();
		else if(caster)
			return caster.Has_Ground_Contact();

		return false;
	}
	
	bool Is_Grounded()
	{
		if(mover)
			return mover.IsGrounded();
		else if(caster)
			return caster.Is_Grounded();

		return false;
	}

	Vector3 ApplyFriction(Vector3 v, float friction, float deltaTime)
	{
		if(v == Vector3.zero)
			return v;

		float mag = v.magnitude;
		
		Vector3 n = v / mag;
		
		mag = ApplyFriction(mag, friction, deltaTime);

		v = n * mag;
		
		return v;
	}
	
	float ApplyFriction(float value, float friction, float deltaTime)
	{
		/*
		- value is the current value of an object moving through the air
		- friction is the deceleration in velocity due to friction
		- deltaTime is the amount of time that has elapsed in this time step
		*/

		if((Mathf.Abs(friction) * deltaTime) > Mathf.Abs(value))
			return 0.0f;

		// Friction works toward zero: value 5, friction 80 and step 0.02 give 5 - 1.6 = 3.4.
		// Values smaller than 1.6 already returned 0 above, so the sign never flips.
		friction = Mathf.Abs(friction);
		friction *= -Mathf.Sign(value);
		value += friction*deltaTime;
		
		return value;
	}

	Vector3 GetUpVector()
	{
		return transform.up;
	}

	Vector3 GetForwardVector()
	{
		Vector3 n;
		if(cam)
			n = cam.GetFacingDirection();
		else
			n = transform.forward;

		if(!Is_Grounded())
			return n;
		
		Vector3 normal = GetGroundNormal();

		// Only when grounded on a walkable slope with useGroundNormal is the camera direction
		// tilted by the rotation from the body's up to the ground normal, so input follows the
		// slope.
		if(useGroundNormal && state == State.grounded)
			n = Vectorf.RotateVectorOntoPlane(n, normal, transform.up);

		return n;
	}

	Vector3 GetRightVector()
	{
		Vector3 n;
		if(cam)
			n = cam.GetRightVector();
		else
			n = transform.right;

		if(!Is_Grounded())
			return n;

		Vector3 normal = GetGroundNormal();

		if(useGroundNormal && state == State.grounded)
			n = Vectorf.RotateVectorOntoPlane(n, normal, transform.up);

		return n;
	}
	
	Vector3 GetGroundNormal()
	{
		if(mover)
			return mover.GetAverageGroundNormal();
		else if(caster)
			return caster.Get_Ground_Normal();

		return Vector3.up;
	}
}
