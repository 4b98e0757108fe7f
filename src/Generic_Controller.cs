/*
 * Third-person controller with grouped inspector settings. FixedUpdate runs HandleState and then
 * builds a velocity per state: walk or sprint input on the ground, slope pull while sliding,
 * gravity plus reduced input while falling, and fixed upward speed while jumping. It adds
 * friction-damped momentum and sends the result to the Mover. savedSpeed keeps only the
 * input-driven part of that velocity, and Handle_Momentum turns its horizontal part into momentum
 * when the character leaves the ground or jumps. Update reads savedSpeed to turn the orbit camera
 * and the animator's model toward movement and to feed animator parameters. OnGUI shows the
 * rounded horizontal rigidbody speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Generic_Controller : MonoBehaviour {

	public enum State {
		grounded,
		sliding,
		falling,
		jumping,
	}

	[SerializeField]
	private Horizontal_Movement _horizontal_movement;
	[SerializeField]
	private Vertical_Movement _vertical_movement;
	[SerializeField]
	private Camera_Movement _camera_movement;
	[SerializeField]
	private Input_Axes _input_axes;
	[System.Serializable]
	private class Horizontal_Movement {
		public float walk_speed = 1.6f;
		public float sprint_speed = 6f;
		/// <summary>
		/// Units per second that currentMovementSpeed gains while sprinting on ground and loses
		/// otherwise.
		/// </summary>
		public float sprint_acceleration = 2f;
	}
	[System.Serializable]
	private class Vertical_Movement {
		[Range(0f, 1f)]
		public float airControl = 0.3f;
		public float jumpSpeed = 10f;
		public float jumpDuration = 0.3f;
		public float gravity = 30f;
		[Range(0f, 100f)]
		public float slide_speed = 10f;
	}
	[System.Serializable]
	private class Camera_Movement {
		[HideInInspector]
		public Vector3 last_movement;
		public bool rotate_camera_toward_movement = true;
		public float turn_speed = 75f;
		public float adaption_speed = 10f;
	}
	[System.Serializable]
	private class Input_Axes {
		/// <summary>
		/// Axis names passed to Input.GetAxis and Input.GetAxisRaw.
		/// </summary>
		public string horizontal = "Horizontal";
		public string vertical = "Vertical";
		public string sprint = "Sprint";
	}

	float currentMovementSpeed;
	float jumpStartTime;

	public Text speed_display;

	private OrbitCamera cam;
	private Mover mover;
	private Animator animator;

	Vector3 lastPosition = Vector3.zero;
	public Vector3 momentum = Vector3.zero;
	Vector3 cliffPush = Vector3.zero;
	Vector3 savedSpeed = Vector3.zero;
	public float airFriction = 2f;
	public float groundFriction = 80f;
	public bool useGroundNormal = true;
	/// <summary>
	/// Read from the Rigidbody at the end of each physics step for the speed display.
	/// </summary>
	Vector3 rigidbody_speed = Vector3.zero;

	public State state = State.falling;

	public void Add_Momentum (Vector3 v, bool replace) {
		if (replace) {
			momentum = Vector3.zero;
		}
		momentum += v;
	}

	void Handle_Momentum () {
		// Horizontal input speed becomes momentum minus the share air input can still supply: 6
		// units with walk 1.6 and airControl 0.3 leaves 5.52; the clamp stops it going negative,
		// and airControl 0 passes the full speed on.
		Vector3 g = Vectorf.Remove_Dot_Vector (savedSpeed, GetUpVector ());
		if (_vertical_movement.airControl != 0f && g != Vector3.zero) {
			float magnitude = g.magnitude;
			g /= magnitude;
			g *= magnitude - Mathf.Clamp (_horizontal_movement.walk_speed*_vertical_movement.airControl, 0f, magnitude);
		}
		Add_Momentum (g, false);
	}

	void Update () {

		Vector3 groundSpeed = Vectorf.Remove_Dot_Vector (savedSpeed, transform.up);
		float move_speed_scale = 1f;
		if (groundSpeed != Vector3.zero) {
			float turnSpeed = _camera_movement.turn_speed;
			// Fraction of sprint speed: 3 of 6 gives 0.5 and halves the camera's turn rate.
			move_speed_scale = Mathf.InverseLerp (0, _horizontal_movement.sprint_speed, groundSpeed.magnitude);
			turnSpeed *= move_speed_scale;
			if (cam && _camera_movement.rotate_camera_toward_movement) {
				cam.RotateTowardsDirection (groundSpeed.normalized, turnSpeed);
			}
		}	

		_camera_movement.last_movement = groundSpeed;

		if (animator) {
			animator.SetBool ("is_grounded", Has_Ground_Contact ());
			animator.SetFloat ("current_speed", groundSpeed.magnitude);
			animator.SetBool ("is_jumping", state == State.jumping);
			animator.SetFloat ("current_vertical_speed", Vectorf.Get_Dot_Amount_From_Vector (momentum, GetUpVector ()));
		}

		float rotation_speed = 400.0f;
		// Below 5% of sprint speed the model keeps its facing instead of turning toward drift.
		if (move_speed_scale < 0.05f) {
			rotation_speed = 0f;
		}

		// Stops when there is no horizontal movement, since LookRotation needs a nonzero
		// direction.
		if (groundSpeed.normalized == Vector3.zero) {
			return;
		}
		if (animator) {
			animator.transform.rotation = Quaternion.RotateTowards (animator.transform.rotation, Quaternion.LookRotation (groundSpeed.normalized, GetUpVector ()), rotation_speed*Time.deltaTime);
		}
	}

	void OnGUI () {

		float f = Vectorf.Remove_Dot_Vector (rigidbody_speed, GetUpVector ()).magnitude;
		// Rounds to two decimals for display.
		f = Mathf.Round (f*100f)/100f;
		speed_display.text = f.ToString ();
	}

	void Start () {
		cam = GetComponentInChildren<OrbitCamera>();
		mover = GetComponent<Mover>();
		animator = GetComponentInChildren<Animator>();
		currentMovementSpeed = _horizontal_movement.walk_speed;
	}
	
	void FixedUpdate () {

		HandleState ();

		Vector3 newSpeed = Vector3.zero;

		Vector2 input = new Vector2(Input.GetAxis(_input_axes.horizontal), Input.GetAxis(_input_axes.vertical));		// Store Input
		// Normalised only above length 1, so diagonals are capped and small analog inputs are
		// kept.
		if (input.sqrMagnitude > 1f) {		// Normalize Input
			input.Normalize ();
		}

		if (Input.GetAxisRaw(_input_axes.sprint) > 0 && state == State.grounded) {
			// With acceleration 2 and a 0.02 s step, speed changes by 0.04 per step, so walk 1.6
			// reaches sprint 6 in 2.2 s; the clamp below holds it within that range.
			currentMovementSpeed += _horizontal_movement.sprint_acceleration * Time.deltaTime;
		} else {
			currentMovementSpeed -= _horizontal_movement.sprint_acceleration * Time.deltaTime;
		}
		currentMovementSpeed = Mathf.Clamp (currentMovementSpeed, _horizontal_movement.walk_speed, _horizontal_movement.sprint_speed);

		switch (state) {
			case State.grounded:

				// Downward momentum is dropped on the ground while upward momentum is kept.
				if (Vectorf.Get_Dot_Amount_From_Vector(momentum, GetUpVector()) < 0f) {
					momentum = Vectorf.Remove_Dot_Vector (momentum, GetUpVector());
				}

				float speed = currentMovementSpeed;

				newSpeed += input.x * currentMovementSpeed * GetRightVector ();
				newSpeed += input.y * currentMovementSpeed * GetForwardVector ();
				break;
			case State.sliding:
				// ProjectOnPlane(up, normal) points uphill along the slope, so subtracting it
				// pulls downhill; on flat ground it is zero.
				momentum -= Vector3.ProjectOnPlane (GetUpVector(), GetGroundNormal()) * _vertical_movement.slide_speed * Time.deltaTime;
				break;
			case State.falling:
				momentum -= GetUpVector () * _vertical_movement.gravity * Time.deltaTime;
				speed = _horizontal_movement.walk_speed * _vertical_movement.airControl;
				newSpeed += input.x * speed * GetRightVector ();
				newSpeed += input.y * speed * GetForwardVector ();
				break;
			case State.jumping:
				// Vertical momentum is reset to jumpSpeed each step, giving a constant-speed rise
				// while the state lasts.
				momentum = Vectorf.Remove_Dot_Vector (momentum, GetUpVector ());
				momentum += GetUpVector () * _vertical_movement.jumpSpeed;
				speed = _horizontal_movement.walk_speed * _vertical_movement.airControl;
				newSpeed += input.x * speed * GetRightVector ();
				newSpeed += input.y * speed * GetForwardVector ();
				break;
		}

		float frictionValue = airFriction;

		if (state == State.grounded) {
			// Ground friction replaces air friction rather than scaling it.
			frictionValue = groundFriction;
		}

		momentum = ApplyFriction (momentum, frictionValue, Time.deltaTime);
		cliffPush = ApplyFriction(cliffPush, frictionValue, Time.deltaTime);
		newSpeed += momentum;

		// Negative step checks are turned off only while jumping.
		mover.Set_Check_For_Negative_Steps (state != State.jumping);
		mover.Set_Velocity (newSpeed);

		Change_Color ();
		// Excludes momentum so Handle_Momentum converts only input-driven speed and does not add
		// momentum to itself.
		savedSpeed = newSpeed - momentum;

		rigidbody_speed = GetComponent<Rigidbody> ().velocity;
	}

	void Change_Color () {
	}

	void HandleState () {

		switch (state) {
			case State.grounded:
				if (Has_Ground_Contact() && !Is_Grounded()) {
					state = State.sliding;
				} else if (!Has_Ground_Contact()) {
					state = State.falling;
					Handle_Momentum ();
				}
				// Checked after the contact changes, so a jump press overrides a switch to sliding
				// or falling in the same step; Start_Jump then carries ground speed into momentum.
				if (Input.GetAxisRaw("Jump") > 0.3f) {
					state = State.jumping;
					Start_Jump ();
				}
				break;
			case State.sliding:
				if (!Has_Ground_Contact()) {
					state = State.falling;
					Handle_Momentum ();
				}
				// Checked after the contact-loss test, so being grounded wins when both apply.
				if (Is_Grounded()) {
					state = State.grounded;
				}
				break;
			case State.falling:
				if (Is_Grounded()) {
					state = State.grounded;
				} else if (Has_Ground_Contact()) {
					state = State.sliding;
				}
				break;
			case State.jumping:
				// The jump ends after jumpDuration or as soon as jump is released, whichever comes
				// first.
				if (Time.time - jumpStartTime > _vertical_movement.jumpDuration) {
					state = State.falling;
				}
				if (Input.GetAxisRaw("Jump") == 0) {
					state = State.falling;
				}
				break;
		}
	}

	void Start_Jump () {
		jumpStartTime = Time.time;
		Handle_Momentum ();
		if (animator) {
			animator.SetTrigger ("jump");
		}
	}

	/// <summary>
	/// Without a Mover, the character never counts as touching ground.
	/// </summary>
	bool Has_Ground_Contact () {
		if (mover) {
			return mover.Has_Ground_Contact ();
		} 

		return false;
	}

	bool Is_Grounded () {
		if (mover) {
			return mover.Is_Grounded ();
		}
		return false;
	}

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

		// Returns zero rather than reversing: friction 80 at 0.02 s removes 1.6, so 1 becomes 0
		// and 5 becomes 3.4.
		if (Mathf.Abs (friction) * deltaTime > Mathf.Abs (value)) {
			return 0.0f;
		}

		friction = Mathf.Abs (friction);
		friction *= -Mathf.Sign (value);

		value += friction * deltaTime;

		return value;
	}

	Vector3 GetUpVector () {
		return transform.up;
	}

	Vector3 GetForwardVector () {

		Vector3 v;
		if (cam) {
			v = cam.GetFacingDirection();
		} else {
			v = transform.forward;
		}

		// Off the ground the direction is returned untilted.
		if (!Is_Grounded()) {
			return v;
		}
		Vector3 normal = GetGroundNormal ();

		if (useGroundNormal && state == State.grounded) { 								// Only rotated if grounded
			v = Vectorf.RotateVectorOntoPlane (v, normal, transform.up);
		}

		return v;
	}

	Vector3 GetRightVector () {

		Vector3 v;
		if (cam) {
			v = cam.GetRightVector();
		} else {
			v = transform.right;
		}
		if (!Is_Grounded()) {
			return v;
		}
		Vector3 normal = GetGroundNormal ();

		if (useGroundNormal && state == State.grounded) { 
			v = Vectorf.RotateVectorOntoPlane (v, normal, transform.up);
		}

		return v;
	}

	Vector3 GetGroundNormal () {
		if (mover) {
			return mover.Get_Ground_Normal ();
		}
		// Without a Mover, world up stands in as the ground normal.
		return Vector3.up;
	}

	public void Set_Rotate_Camera_Toward_Movement_Direction (bool b) {
		_camera_movement.rotate_camera_toward_movement = b;
	}

	/// <summary>
	/// currentMovementSpeed is not changed here; the clamp in the next FixedUpdate pulls it into
	/// the new range.
	/// </summary>
	public void Change_Movement_Speed (float walk_speed, float run_speed) {
		_horizontal_movement.walk_speed = walk_speed;
		_horizontal_movement.sprint_speed = run_speed;
	}
}
