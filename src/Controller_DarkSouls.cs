/*
 * Drives a rigidbody character from keyboard axes with a third-person orbit camera. Each physics
 * step, HandleState settles a grounded, falling or jumping state from the mover's contacts, the
 * child trigger and the jump axis. FixedUpdate then builds a velocity from camera-relative input,
 * adds a separately kept momentum vector and a decaying cliff push, and hands the result to the
 * RigidbodyMover. savedSpeed carries that velocity into the next HandleState, which uses it to
 * seed jump momentum or the push given on walking off an edge. Update runs per frame and turns the
 * camera toward the horizontal distance moved since the previous frame.
 */
using UnityEngine;

public class Controller_DarkSouls : MonoBehaviour {

	public enum State {
		grounded,
		falling,
		jumping,
	}

	/// <summary>
	/// Eased toward walk or sprint speed each physics step rather than switched, so sprinting
	/// builds up and fades out.
	/// </summary>
	public float currentMovementSpeed;
	float jumpStartTime;

	private OrbitCamera cam;
	private RigidbodyMover mover;
	Detection_Trigger detection;

	public float movementSpeed = 10f;
	public float sprintSpeedModifier = 1.3f;
	public float sprintDelay = 2f;
	public float airControl = 0.3f;
	public float airMovementScale = 0.8f;

	Vector3 lastPosition = Vector3.zero;
	public Vector3 momentum = Vector3.zero;
	/// <summary>
	/// Horizontal part of the last velocity, captured when the state leaves grounded without a
	/// jump; it decays by friction and is cleared whenever ground is detected.
	/// </summary>
	Vector3 cliffPush = Vector3.zero;
	Vector3 savedSpeed = Vector3.zero;
	public float airFriction = 2f;
	public float groundFrictionModifier = 40f;
	public float jumpSpeed = 10f;
	public float jumpDuration = 0.3f;
	public float gravity = 30f;

	public bool useGroundNormal = true;

	public State state = State.falling;

	/// <summary>
	/// With replace set, any existing momentum is discarded before v is added.
	/// </summary>
	public void Add_Momentum (Vector3 v, bool replace) {
		if (replace) {
			momentum = Vector3.zero;
		}
		momentum += v;
	} public void Add_Momentum (Vector3 v, float damping) {
		momentum = Vector3.Lerp (momentum, Vector3.zero, damping);
		momentum += v;
	}

	void Update () {

		Vector3 vel = transform.position - lastPosition;
		vel = Vectorf.Remove_Dot_Vector (vel, transform.up);
		if (vel != Vector3.zero) {

			float turnSpeed = 75f;
			// Turn rate scales with speed per second against full sprint speed; with the defaults
			// (10 × 1.3 = 13), moving at 6.5 units/s gives 75 × 0.5 = 37.5, and InverseLerp clamps
			// anything faster to the full 75.
			turnSpeed *= Mathf.InverseLerp (0, movementSpeed * sprintSpeedModifier, vel.magnitude / Time.deltaTime);

			if (Input.GetKey(KeyCode.LeftShift)) {
				turnSpeed *= 2f;
			}

			cam.RotateTowardsDirection (vel.normalized, turnSpeed);
		}
		// Stored after use so the next frame measures only its own displacement.
		lastPosition = transform.position;
	}

	void Start () {
		cam = GetComponentInChildren<OrbitCamera>();
		mover = GetComponent<RigidbodyMover>();
		detection = GetComponentInChildren<Detection_Trigger>();
		currentMovementSpeed = movementSpeed;
	}
	
	void FixedUpdate () {

		// Runs first so the speed and friction choices below use this step's contacts and jump
		// input.
		HandleState ();

		Vector3 newSpeed = Vector3.zero;

		if (state == State.grounded) {
			if (Input.GetAxisRaw("Sprint") > 0) {
				// Factor is deltaTime × sprintDelay: with a 0.02 s step and sprintDelay 2, 4% of
				// the gap closes per step, so 10 toward 13 first becomes 10.12.
				currentMovementSpeed = Mathf.Lerp (currentMovementSpeed, movementSpeed * sprintSpeedModifier, Time.deltaTime * sprintDelay);
			} else {
				currentMovementSpeed = Mathf.Lerp (currentMovementSpeed, movementSpeed, Time.deltaTime * sprintDelay);
			}
		} else {
			currentMovementSpeed = Mathf.Lerp (currentMovementSpeed, movementSpeed, Time.deltaTime * sprintDelay);
		}

		float speed = currentMovementSpeed;

		if (state != State.grounded) {
			speed *= airControl;
		}

		newSpeed += Input.GetAxis ("Horizontal") * speed * GetRightVector ();
		newSpeed += Input.GetAxis ("Vertical") * speed * GetForwardVector ();

		if (state != State.grounded) {
			momentum -= GetUpVector () * gravity * Time.deltaTime;
		}

		if (state == State.jumping) {
			// While jumping, the vertical part is replaced every step by jumpSpeed, so the gravity
			// just subtracted has no effect and the rise is at constant speed until the jump state
			// ends.
			momentum = Vectorf.Remove_Dot_Vector (momentum, GetUpVector());
			momentum += GetUpVector () * jumpSpeed;
		}

		float frictionValue = airFriction;

		if (state == State.grounded) {
			// Grounded friction is airFriction × groundFrictionModifier, 80 per second with the
			// defaults.
			frictionValue *= groundFrictionModifier;
		}

		momentum = ApplyFriction (momentum, frictionValue, Time.deltaTime);
		cliffPush = ApplyFriction(cliffPush, frictionValue, Time.deltaTime);
		newSpeed += momentum;
		newSpeed += cliffPush;
		mover.SetSpeed (newSpeed);
		savedSpeed = newSpeed;
	}

	void HandleState () {
		if (mover.IsTouchingCeiling()) {
			// Hitting a ceiling while moving upward cancels the vertical momentum and forces
			// falling.
			if (Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) > 0) {
				state = State.falling;
				momentum = Vectorf.Remove_Dot_Vector (momentum, GetUpVector());
			}
		}

		if (IsGrounded()) {
			cliffPush = Vector3.zero;
			// Only non-upward momentum counts as landing, so a jump started last step is not
			// cancelled while the ground is still detected.
			if (Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) <= 0) {
				state = State.grounded;
				momentum = Vectorf.Remove_Dot_Vector (momentum, GetUpVector());
			}
		} else if (state != State.jumping) {
			if (state == State.grounded) {
				cliffPush = RemoveDotVector(savedSpeed, GetUpVector());
			}
			state = State.falling;
		}

		if (state == State.jumping && Time.time - jumpStartTime > jumpDuration) {
			state = State.falling;
		}

		if (state == State.grounded) {
			if (Input.GetAxisRaw("Jump") > 0) {
				state = State.jumping;
				jumpStartTime = Time.time;
				// Jump momentum starts from the last horizontal velocity scaled by
				// airMovementScale, added on top of any existing momentum.
				Add_Momentum (RemoveDotVector (savedSpeed, GetUpVector ()) * airMovementScale, false);
			}
		}

		if (state == State.jumping) {
			// Releasing jump ends the rise early, so jump height depends on how long the key is
			// held.
			if (Input.GetAxisRaw("Jump") == 0) {
				state = State.falling;
			}
		}


	}

	bool IsGrounded () {
		// Both the mover's ground check and the child trigger must agree.
		return mover.IsGrounded() && detection.Is_Colliding();
	}

	/// <summary>
	/// Shrinks the vector's length by friction × deltaTime while keeping its direction; a zero
	/// vector is returned as is, avoiding division by zero.
	/// </summary>
	Vector3 ApplyFriction (Vector3 v, float friction, float deltaTime) {
		if (v == Vector3.zero) {
			return v;
		}

		float magnitude = v.magnitude;
		Vector3 normal = v / magnitude;

		magnitude = ApplyFriction (magnitude, friction, deltaTime);
		v = normal * magnitude;

		return v;
	} float ApplyFriction (float value, float friction, float deltaTime) {

		// Returns zero instead of crossing sign: friction 80 and deltaTime 0.02 remove 1.6, so
		// value 1 becomes 0 and value 5 becomes 3.4.
		if (Mathf.Abs (friction) * deltaTime > Mathf.Abs (value)) {
			return 0.0f;
		}

		friction = Mathf.Abs (friction);
		friction *= -Mathf.Sign (value);

		value += friction * deltaTime;

		return value;
	}

	Vector3 RotateVectorOntoPlane (Vector3 v, Vector3 normal, Vector3 up) {
		// Rotates by whatever turns up onto the ground normal, tilting a flat camera direction to
		// follow the slope.
		Quaternion rotation = Quaternion.FromToRotation (up, normal);
		v = rotation * v;
		return v;
	}

	Vector3 RemoveDotVector (Vector3 vector_1, Vector3 vector_2) {
		if (vector_2.sqrMagnitude != 1) {
			vector_2.Normalize();
		}
		float dot = Vector3.Dot(vector_1, vector_2);
		vector_1 -= vector_2 * dot;

		return vector_1;
	}

	Vector3 GetUpVector () {
		return transform.up;
	}

	Vector3 GetForwardVector () {

		// Without a camera, the character's own axes are used.
		if (!cam) {
			return transform.forward;
		}

		Vector3 v = cam.GetFacingDirection();

		if (useGroundNormal && state == State.grounded) { 
			v = RotateVectorOntoPlane (v, mover.GetAverageGroundNormal(), transform.up);
		}

		return v;
	}

	Vector3 GetRightVector () {

		if (!cam) {
			return transform.right;
		}

		Vector3 v = cam.GetRightVector();

		if (useGroundNormal && state == State.grounded) { 
			v = RotateVectorOntoPlane (v, mover.GetAverageGroundNormal(), transform.up);
		}

		return v;
	}
}
