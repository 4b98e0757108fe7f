/*
 * Runtime settings menu for the player object. Start caches the player's controller, mover,
 * camera, orbit camera and vertical smoother, copies their current values into the sliders, hides
 * the menu and locks the cursor. Update opens and closes the menu with C and keeps the cursor free
 * while it is open. Each public setter writes one value straight back into a cached component, so
 * Start must have run before any setter is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Change_Game_Settings : MonoBehaviour 
{
    /// <summary>
    /// Filled in Start from the player object; the setters below use these without null checks,
    /// except Set_FOV.
    /// </summary>
    FPS_Controller _controller;
    Mover _mover;
    Camera _camera;
    OrbitCamera _orbitcam;
    Smooth_Position_Vertical _smooth;
    bool is_menu_active;

    public RectTransform menu_rect;
    public GameObject player;

    public Slider slider_move;
    public Slider slider_sprint;
    public Slider slider_crouch;
    public Slider slider_gravity;
    public Slider slider_jump_speed;
    public Slider slider_air_control;
    public Slider slider_slide_control;
    public Slider slider_slide_gravity;
    public Slider slider_air_friction;
    public Slider slider_ground_friction;
    public Slider slider_sensitivity;
    public Slider slider_fov;
    public Slider slider_step_height;
    public Slider slider_slope_limit;
    public Slider slider_smooth_vertical;

    public RectTransform quit_button;

    void Start()
    {
        _controller = player.GetComponent<FPS_Controller>();
        _mover = player.GetComponent<Mover>();
        _camera = player.GetComponentInChildren<Camera>();
        _orbitcam = player.GetComponentInChildren<OrbitCamera>();
        // GetComponentInChildren also searches the player object itself, not only its children.
        _smooth = player.GetComponentInChildren<Smooth_Position_Vertical>();

        // Sliders start from the components' live values, so the menu shows the current tuning
        // rather than the slider defaults.
        slider_move.value = _controller.movement_speed;
        slider_sprint.value = _controller.sprint_speed;
        slider_crouch.value = _controller.crouch_speed;
        slider_gravity.value = _controller.gravity;
        slider_jump_speed.value = _controller.jump_speed;
        slider_air_control.value = _controller.air_control;
        slider_slide_control.value = _controller.slide_control;
        slider_slide_gravity.value = _controller.slide_gravity;
        slider_air_friction.value = _controller.friction;
        slider_ground_friction.value = _controller.ground_friction;
        slider_sensitivity.value = _orbitcam.cameraSpeed_mouse;
        slider_fov.value = _camera.fieldOfView;
        slider_step_height.value = _mover.step_height_ratio;
        slider_slope_limit.value = _mover.slope_limit;
        slider_smooth_vertical.value = _smooth.speed;

        // Activate_Menu(false) also unfreezes the orbit camera, so camera control starts enabled.
        Activate_Menu(false);
        Cursor.lockState = CursorLockMode.Locked;

        // Application.Quit has no effect in a WebGL player, so the quit button is hidden there.
        if(Application.platform==RuntimePlatform.WebGLPlayer)
        {
            quit_button.gameObject.SetActive(false);
        }
        
    }	
	
	void Update () 
    {
        if(is_menu_active)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // A left click while the menu is closed locks the cursor again after anything has unlocked
        // it.
        if (Input.GetMouseButtonDown(0) && !is_menu_active)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

        if (Input.GetKeyDown(KeyCode.C)
            && !is_menu_active)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Activate_Menu(true);
            // Must come after Activate_Menu, which sets is_frozen to false; this order leaves the
            // camera frozen while the menu is open.
            _orbitcam.is_frozen = true;
        }
        else if (Input.GetKeyDown(KeyCode.C) && is_menu_active)
        {
            Activate_Menu(false);
        }
	}

    public void Quit_Game()
    {
        Application.Quit();
    }

    public void Reset_Game()
    {
        // Reloads the currently loaded scene, so every setting changed here returns to its value
        // in the scene.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Activate_Menu(bool b)
    {
        is_menu_active = b;
        menu_rect.gameObject.SetActive(b);
        // Locks the cursor even when opening; while the menu is open, Update unlocks it again on
        // every frame.
        Cursor.lockState = CursorLockMode.Locked;
        _orbitcam.is_frozen = false;
    }

    public void Set_Movement_Speed(float s)
    {
        _controller.movement_speed = s;
    }

    public void Set_Sprint_Speed(float s)
    {
        _controller.sprint_speed = s;
    }

    public void Set_Crouch_Speed(float s)
    {
        _controller.crouch_speed = s;
    }

    public void Set_Gravity(float f)
    {
        _controller.gravity = f;
    }

    public void Set_Jump_Speed(float f)
    {
        _controller.jump_speed = f;
    }

    public void Set_Air_Control(float f)
    {
        _controller.air_control = f;
    }

    public void Set_Slide_Gravity(float f)
    {
        _controller.slide_gravity = f;
    }

    public void Set_Slide_Control(float f)
    {
        _controller.slide_control = f;
    }

    public void Set_Ground_Friction(float f)
    {
        _controller.ground_friction = f;
    }

    public void Set_Air_Friction(float f)
    {
        _controller.friction = f;
    }

    public void Set_Sensitivity(float f)
    {
        _orbitcam.cameraSpeed_mouse = f;
    }

    public void Set_FOV(float f)
    {
        // Does nothing before Start has found the orbit camera or when the player has none; the
        // field of view goes through the orbit camera, not directly to the cached Camera.
        if (_orbitcam == null) return;
        _orbitcam.Set_FOV(f);
    }

    public void Set_Step_Height(float f)
    {
        // Step height is set through Set_Ratio rather than by a field write, unlike the slope
        // limit below.
        _mover.Set_Ratio(f);
    }

    public void Set_Slope_Limit(float f)
    {
        _mover.slope_limit = f;
    }

    public void Set_Smooth_Vertical(float f)
    {
        _smooth.speed = f;
    }
}
