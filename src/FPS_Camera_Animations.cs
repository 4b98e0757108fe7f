/*
 * Eases a camera transform between its starting local position and a crouched position
 * crouch_height_offset below it. Set_Crouching switches the target, and each Update moves the
 * camera part of the remaining way toward it.
 */
using UnityEngine;

public class FPS_Camera_Animations : MonoBehaviour
{
    private Animator _anim;
    private Transform _cam_transform;
    private Vector3 camera_default_local_position;

    private bool is_sprinting;
    private bool is_crouching;
    public float crouch_height_offset = 1.5f;
    private float movement_speed;


    void Awake()
    {
        _anim = GetComponent<Animator>();

        _cam_transform = transform.GetChild(0);
        _cam_transform = transform;
        camera_default_local_position = _cam_transform.localPosition;
    }

    void Update()
    {
        Vector3 target;
        if (is_crouching)
        {
            target = new Vector3(0, -crouch_height_offset, 0) + camera_default_local_position;
        }
        else
        {
            target = camera_default_local_position;
        }

        // Lerp by deltaTime*5 closes that share of the gap each frame, for example a tenth at 50
        // fps, so the camera slows as it nears the target.
        _cam_transform.localPosition = Vector3.Lerp(_cam_transform.localPosition, target, Time.deltaTime * 5f);
    }

    public void Set_Movement_Speed(float f)
    {
        movement_speed = f;
    }

    public void Set_Crouching(bool b)
    {
        if (is_crouching == b) return;
        is_crouching = b;
    }

    public void Set_Sprinting(bool b)
    {
        if (is_sprinting == b) return;
        is_sprinting = b;
    }
}
