/*
 * First-person controller. Update toggles crouching, eases the zoom field of view and passes mouse
 * look to the orbit camera, scaling sensitivity by that field of view while zooming. FixedUpdate
 * runs Handle_State, Handle_Friction and Handle_Jumping in that order. It then builds a velocity
 * from camera-relative input at walk, crouch or sprint speed, or at reduced speed in air or while
 * sliding, adds momentum, and sends it to the Mover along with a collider height. momentum holds
 * everything not driven by input: gravity, the jump impulse, slope pull and speed carried off the
 * ground. saved_velocity keeps the last sent velocity so On_Ground_Contact_Lost can turn it into
 * momentum.
 */
using UnityEngine;

public class FPS_Controller : MonoBehaviour {

	public enum controller_state {
		grounded,
		sliding,
		falling,
		rising,
	}

	Mover _mover;
	OrbitCamera _cam; 
	FPS_Camera_Animations _anim;
	Player_Audio _audio;

	public float current_movement_speed;
	float jump_start_time;

	public bool is_sprinting;
	/// <summary>
	/// Toggled by releasing LeftControl; cleared by sprinting or by any non-grounded state.
	/// </summary>
	public bool is_chrouching;

	public float default_fov = 90.0f;
	public float zoom_fov = 20.0f;
	public float zoom_speed = 20.0f;
	public float camera_speed = 20.0f;
	float current_fov = 90f;

	public float movement_speed = 10.0f;
	public float crouch_speed = 5.0f;
	public float sprint_speed = 40.0f;
	public float speed_adaption = 10.0f;
	[Range(0f, 1f)]
	public float air_control = 0.5f;
	[Range(0f, 1f)]
	public float slide_control = 0.2f;
	public float jump_speed = 20.0f;
	public float jump_delay = 0.2f;
	public float friction = 10.0f;
	public float ground_friction = 3.0f;
	public Vector3 momentum = Vector3.zero;
	Vector3 saved_velocity = Vector3.zero;
	public float gravity = 10f;
	public float slide_gravity = 2f;

	public controller_state current_controller_state = controller_state.falling;

	void Start () {
		_mover = GetComponent<Mover> ();
		_cam = GetComponentInChildren<OrbitCamera> ();
		_anim = GetComponentInChildren<FPS_Camera_Animations> ();
		current_fov = default_fov;
		current_movement_speed = movement_speed;
		_audio = GetComponentInChildren<Player_Audio> ();
	}

	void Update () {
	
		// Acting on key-up means one press gives exactly one toggle, however long the key is held.
		if (Input.GetKeyUp(KeyCode.LeftControl)) {
			is_chrouching = !is_chrouching;
		}

		float mouse_x = Input.GetAxis("Mouse X");
		float mouse_y = Input.GetAxis("Mouse Y");
		bool zoom = Input.GetMouseButton(1);

		if (zoom) {
			current_fov = Increment_Towards (current_fov, zoom_speed, zoom_fov);
		} else {
			current_fov = Increment_Towards (current_fov, zoom_speed, default_fov);
		}

		if (!zoom) {
			_cam.Set_Input (mouse_y, mouse_x);
		} else {
			// Third argument is InverseLerp(0, 90, fov): 1 at the default 90 and about 0.22 at the
			// zoom FOV of 20, so aiming slows as the view narrows.
			_cam.Set_Input (mouse_y, mouse_x, Mathf.InverseLerp (0f, 90f, current_fov));
		}
	}

	void FixedUpdate () {

		Handle_State ();

		Handle_Friction ();

		Handle_Jumping ();

		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		Vector3 movement_direction = Vector3.zero;
		movement_direction += _cam.GetRightVector() * horizontal;
		movement_direction += _cam.GetFacingDirection() * vertical;
		// Normalised only above length 1, so diagonals are no faster than straight movement while
		// small analog inputs keep their size.
		if (movement_direction.magnitude > 1.0f) {
			movement_direction.Normalize ();
		}

		Vector3 processed_movement_direction = movement_direction;

		is_sprinting = Input.GetKey (KeyCode.LeftShift);
		if (is_sprinting) {
			is_chrouching = false;
		}
		if (current_controller_state != controller_state.grounded) {
			is_chrouching = false;
			is_sprinting = false;
		}

		current_movement_speed = movement_speed;
		if (is_chrouching) {
			current_movement_speed = crouch_speed;
		} if (is_sprinting) {
			current_movement_speed = sprint_speed;
		}

		movement_direction *= (current_movement_speed);

		if (current_controller_state == controller_state.sliding) {
			Vector3 normal = _mover.Get_Ground_Normal ();
			// Projecting straight down onto the ground plane gives the downhill direction; each
			// step adds slide_gravity × deltaTime of it to momentum.
			Vector3 slide_direction = Vector3.ProjectOnPlane (-transform.up, normal);
			slide_direction.Normalize ();
			momentum += (slide_direction * Time.deltaTime * slide_gravity);
		}

		if (current_controller_state == controller_state.rising || 
			current_controller_state == controller_state.falling) {
			// In air or sliding, input is rescaled from base movement_speed, not the crouch or
			// sprint speed, times the control fraction.
			movement_direction = processed_movement_direction*movement_speed*air_control;
		} if (current_controller_state == controller_state.sliding) {
			movement_direction = processed_movement_direction*movement_speed*slide_control;
		}

		movement_direction += momentum;

		/*
		 *	Handle Rigidbody Movement
		 */

		_mover.Set_Check_For_Negative_Steps (!Is_Rising_Or_Falling());
		_mover.Set_Velocity(movement_direction);

		if (is_chrouching) {
			// Heights 1 and 2 are passed to the Mover for crouching and standing.
			_mover.Set_Height(1.0f);
		} else {
			_mover.Set_Height(2.0f);
		}

		saved_velocity = movement_direction;

		/*
		 *	Handle Animations
		 */

		_anim.Set_Crouching (is_chrouching);
		_anim.Set_Sprinting (is_sprinting);
		_audio.Set_Walking (current_controller_state == controller_state.grounded, saved_velocity);
	}

	void Handle_State () {

		// Counts as moving upward only when the vertical momentum also exceeds the small threshold
		// in Is_Rising_Or_Falling.
		bool moving_upward = Vectorf.Get_Dot_Amount_From_Vector (momentum, transform.up) > 0f;
		moving_upward = moving_upward && Is_Rising_Or_Falling();

		switch (current_controller_state) {
			case controller_state.grounded:
				// Upward motion is checked first, then total loss of contact, then contact on
				// ground too steep to count as grounded.
				if (moving_upward) {
					current_controller_state = controller_state.rising;
				} else if (!_mover.Has_Ground_Contact()) {
					current_controller_state = controller_state.falling;
					On_Ground_Contact_Lost();
				} else if (!_mover.Is_Grounded()) {
					current_controller_state = controller_state.sliding;
				}
				break;
			case controller_state.falling:
				if (moving_upward) {
					current_controller_state = controller_state.rising;
				} else if (_mover.Is_Grounded()) {
					current_controller_state = controller_state.grounded;
					On_Ground_Contact_Regained(momentum);
				} else if (_mover.Has_Ground_Contact()) {
					current_controller_state = controller_state.sliding;
					On_Ground_Contact_Regained(momentum);
				}
				break;
			case controller_state.sliding:
				if (moving_upward) {
					current_controller_state = controller_state.rising;
				} else if (!_mover.Has_Ground_Contact()) {
					current_controller_state = controller_state.falling;
					On_Ground_Contact_Lost();
				} else if (_mover.Is_Grounded()) {
					current_controller_state = controller_state.grounded;
				}
				break;
			case controller_state.rising:
				// Rising holds until upward momentum is gone or jump_delay has passed, so the
				// ground still touched at take-off cannot end the jump.
				if (!moving_upward || Time.time - jump_start_time > jump_delay) {
					if (_mover.Is_Grounded()) {
						current_controller_state = controller_state.grounded;
						On_Ground_Contact_Regained(momentum);
					} else if (_mover.Has_Ground_Contact()) {
						current_controller_state = controller_state.sliding;
						On_Ground_Contact_Regained(momentum);
					} else if (!_mover.Has_Ground_Contact()) {
						current_controller_state = controller_state.falling;
					}
				}
				break;
		}
	}

	void Handle_Jumping () {

		if (current_controller_state == controller_state.grounded) {
			if (Input.GetKey(KeyCode.Space)) {
				// Contact loss runs before On_Jump, so the jump impulse adds to the carried
				// horizontal momentum instead of being overwritten by it.
				On_Ground_Contact_Lost();
				On_Jump();
				current_controller_state = controller_state.rising;
			}
		}
	}

	void Handle_Friction () {

		Vector3 vertical_momentum = Vector3.zero;
		Vector3 horizontal_momentum = Vector3.zero;

		if (momentum != Vector3.zero) {
			vertical_momentum = Vectorf.Extract_Dot_Vector (momentum, transform.up);

			horizontal_momentum = momentum - vertical_momentum;
		}

		// Gravity accumulates in vertical momentum every step and is discarded while grounded.
		vertical_momentum -= transform.up * gravity * Time.deltaTime;

		if (current_controller_state == controller_state.grounded) {
			vertical_momentum = Vector3.zero;
		}

		float current_friction = friction;

		if (current_controller_state == controller_state.grounded) {
			current_friction = ground_friction;
		} 

		// Horizontal momentum shrinks linearly to zero: ground_friction 3 with a 0.02 s step
		// removes 0.06 per step.
		horizontal_momentum = Increment_Vector_Towards_Length (horizontal_momentum, current_friction, 0f);

		momentum = horizontal_momentum + vertical_momentum;
	}

	void On_Jump () {
		momentum += transform.up * jump_speed;
		jump_start_time = Time.time;
		_audio.On_Jump ();
	}

	void On_Ground_Contact_Lost () {

		Vector3 current_velocity = Vectorf.Remove_Dot_Vector (saved_velocity, transform.up);
		float magnitude = current_velocity.magnitude;
		Vector3 normal = Vector3.zero;

		if (magnitude != 0.0f) {
			normal = current_velocity / magnitude;
		}

		// The share air input can supply is subtracted so it is not counted twice: with
		// movement_speed 10 and air_control 0.5, a 12 unit velocity leaves momentum 7 and a 4 unit
		// one leaves 0.
		if (magnitude >= movement_speed*air_control) {
			magnitude -= movement_speed*air_control;
		} else {
			magnitude = 0f;
		}

		momentum = normal * magnitude;
	}

	void On_Ground_Contact_Regained (Vector3 collision_velocity) {
		// Landing drops vertical momentum and keeps the horizontal part.
		momentum = Vectorf.Remove_Dot_Vector (momentum, transform.up);

		_audio.On_Land ();
	}

	bool Is_Rising_Or_Falling () {
		// The small threshold keeps floating-point residue from counting as vertical motion.
		if (Vectorf.Extract_Dot_Vector(momentum, transform.up).magnitude > 0.0001f) {
			return true;
		} else {
			return false;
		}
	}

	float Increment_Towards (float current_value, float speed, float target_value) {
		if (current_value == target_value) {
			return current_value;
		}

		float sign = Mathf.Sign (target_value - current_value);
		float distance = Mathf.Abs (target_value - current_value);

		// Snaps to the target when a step would overshoot; speed 20 at 0.02 s moves 0.4, so 89.8
		// toward 90 becomes 90.
		if (Mathf.Abs(speed*Time.deltaTime*sign) > distance) {
			// Snap values for small speeds
			return target_value;
		}

		return current_value + speed * Time.deltaTime * sign;
	}

	Vector3 Increment_Vector_Towards_Length (Vector3 current_vector, float speed, float target_length) {
		float magnitude = current_vector.magnitude;
		Vector3 normal = current_vector / magnitude;

		if (magnitude == target_length) {
			return current_vector;
		}

		float value = Increment_Towards (magnitude, speed, target_length);

		return normal * value;
	}
}
