using UnityEngine;

/// <summary>
/// Player movement from input plus a momentum vector that carries gravity, jumps and external
/// pushes.
/// </summary>
public class Basic_FPS_Controller : MonoBehaviour 
{
	OrbitCamera cam;
	RigidbodyMover mover;
	float jumpStartTime = 0;
	
	public float movementSpeed = 10f;
	public float sprintSpeedModifier = 1.3f;
	public float airControl = 0.3f;
	public float airMovementScale = 0.8f;
	
	
	Vector3 lastPosition = Vector3.zero;
	public Vector3 momentum = Vector3.zero;
    Vector3 cliffPush = Vector3.zero;
    Vector3 savedSpeed = Vector3.zero;
	
	public float airFriction = 2f;
	public float groundFrictionModifier = 40f;
	public float jumpSpeed = 10f;
	public float jumpDuration = .3f;
	public float gravity = 30f; 
	
	public bool useGroundNormal = true;
	
	public enum State
	{
		grounded,
		falling,
		jumping
	}
	public State state = State.falling;

    /// <summary>
    /// replace clears existing momentum first; otherwise v is added on top.
    /// </summary>
    public void Add_Momentum(Vector3 v, bool replace)
    {
        if (replace) momentum = Vector3.zero;
        momentum += v;
    }

    /// <summary>
    /// damping 0..1 fades existing momentum toward zero before adding v; 0.5 halves it.
    /// </summary>
    public void Add_Momentum(Vector3 v, float damping)
    {
        momentum = Vector3.Lerp(momentum, Vector3.zero, damping);
        momentum += v;
    }
	
	void Start ()
    {
		lastPosition = transform.position;
		cam = GetComponentInChildren<OrbitCamera>();
		mover = GetComponent<RigidbodyMover>();
	}
	
	void FixedUpdate ()
    {
		HandleState();
		
		//calculate the players intended velocity
		Vector3 velocity = Vector3.zero;
		float moveSpeed = movementSpeed;

		if( state != State.grounded )
			moveSpeed *= airControl;

		velocity += Input.GetAxis("Horizontal") * moveSpeed * GetRightVector();
		velocity += Input.GetAxis("Vertical") * moveSpeed * GetForwardVector();
		
		//adjust the momentum
		momentum -= GetUpVector() * gravity * Time.deltaTime;
		
		// During the jump window vertical momentum is held at jumpSpeed each step, not added once,
		// so the jump height grows with how long it is held.
		if( state == State.jumping )
		{
            momentum = Vectorf.Remove_Dot_Vector(momentum, GetUpVector());
			momentum += GetUpVector() * jumpSpeed;
		}
		
		// Grounded friction is airFriction times groundFrictionModifier: 2 * 40 = 80 units/s².
		float frictionUsed = airFriction;
		if( state == State.grounded )
			frictionUsed *= groundFrictionModifier;
		
		//apply friction to momentum
		momentum = ApplyFriction(momentum, frictionUsed, Time.deltaTime);
        cliffPush = ApplyFriction(cliffPush, frictionUsed, Time.deltaTime);
		
		//add the two final vectors
		velocity += momentum;

        velocity += cliffPush;
		
		//tell the mover how it's moving
		mover.SetSpeed( velocity );

        savedSpeed = velocity;
		
		//update the last position
		lastPosition = transform.position;
	}
	
	void HandleState()
    {
        // cancel upward momentum when hitting the ceiling
		if(mover.IsTouchingCeiling() && Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) > 0f)
        {
			state = State.falling;
            momentum = Vectorf.Remove_Dot_Vector(momentum, GetUpVector()); // set upward momentum to 0
		}
		
		//not jumping and on the ground? grounded
		if(mover.IsGrounded())
        {
            cliffPush = Vector3.zero;

            // Only lands when not moving upward, so a jump's first step off the ground is not
            // cancelled.
            if (Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) <= 0f)
            {
				state = State.grounded;
                momentum = Vectorf.Remove_Dot_Vector(momentum, GetUpVector()); // set upward momentum to 0 
            }
		}
        // if not grounded, not already jumping - he has fallen off a cliff
        else if (state != State.jumping)
        {
            // save horizontal momentum for jump continuation
            if (state == State.grounded)
            {
                // Walking off an edge keeps the last horizontal speed as cliffPush so the fall
                // carries forward.
                cliffPush = RemoveDotVector(savedSpeed, GetUpVector());
            }
			state = State.falling;
        }
		
		//check to see if the jump is expiring - this enables "variable height jumps" where you
		//can let go of the jump button for a smaller jump.
		if(state == State.jumping && (Time.time - jumpStartTime) > jumpDuration)
        {
			state = State.falling;
		}
		
		//jump?
		if(state == State.grounded && Input.GetAxisRaw("Jump") > 0f)
        {
			state = State.jumping;
            jumpStartTime = Time.time;
            // Jumping carries over horizontal speed scaled by airMovementScale.
            Add_Momentum(RemoveDotVector(savedSpeed, GetUpVector()) * airMovementScale, false);
		}
		
		//if the player lets go early, end the jump
		if(state == State.jumping && Input.GetAxisRaw("Jump") == 0f)
        {
			state = State.falling;
		}
	}
	
	//a function for reducing a vector to 0
	Vector3 ApplyFriction(Vector3 v, float friction, float deltaTime)
    {
		if( v == Vector3.zero )
			return v;
			
		float speed = v.magnitude;
		
		Vector3 direction = v / speed;
		
		speed = ApplyFriction( speed, friction, deltaTime );
		
		v = direction * speed;
		
		return v;
	}
	
	//a function for reducing a float to 0
	float ApplyFriction(float value, float friction, float deltaTime)
    {
		// Friction takes speed straight to zero rather than past it, so it never reverses
		// direction.
		if( Mathf.Abs(friction) * deltaTime > Mathf.Abs(value) )
        {
			return 0f;
		}

		friction = Mathf.Abs(friction);
		friction *= -Mathf.Sign(value);
		
		value += friction * deltaTime;
		
		return value;
	}
	
	//a function for rotating a vector from the up direction onto a plane with the given normal
	Vector3 RotateVectorOntoPlane(Vector3 v, Vector3 normal, Vector3 up)
    {
		Quaternion q = Quaternion.FromToRotation(up, normal);
		v = q * v;
		return v;
	}
	
	Vector3 RemoveDotVector(Vector3 vector_1, Vector3 vector_2)
    {
        // Normalizes only when needed; the result removes the component of vector_1 along
        // vector_2.
        if(vector_2.sqrMagnitude != 1) vector_2.Normalize();

		float dot = Vector3.Dot(vector_1, vector_2);
		vector_1 -= vector_2*dot;
		return vector_1;
	}
	
	Vector3 GetUpVector()
    {
		return transform.up;
	}
	
	Vector3 GetForwardVector()
    {
		if(!cam)
			return transform.forward;
		
		Vector3 direction = cam.GetFacingDirection();
		
		// On the ground the input direction is tilted onto the average ground normal so movement
		// follows slopes.
		if(useGroundNormal && state == State.grounded)
			direction = RotateVectorOntoPlane(direction , mover.GetAverageGroundNormal(), transform.up );
		
		return direction;
	}
	
	Vector3 GetRightVector()
    {
		if(!cam)
			return transform.right;
		
		Vector3 rightVector = cam.GetRightVector();
		
		if(useGroundNormal && state == State.grounded)
			rightVector = RotateVectorOntoPlane(rightVector , mover.GetAverageGroundNormal(), transform.up );
		
		return rightVector;
	}
}
