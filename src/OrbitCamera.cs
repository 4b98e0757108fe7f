/*
 * Rotates a camera rig using pitch and yaw angles built up from input. The input is either polled
 * from the mouse when the rig works on its own or pushed in through Set_Input. Input can be
 * inverted, is smoothed toward the latest value and scaled by a speed, and the pitch is clamped.
 * Each update also stores the forward direction without pitch, which RotateTowardsDirection uses
 * to turn the yaw toward a target.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
    public enum Input_Type { mouse, controller_and_keys }
    public      Input_Type  _Input_Type             = Input_Type.controller_and_keys;

    public      bool        invert_X                = false;
    public      bool        invert_Y                = false;

    public      bool        is_frozen               = false;
    public      bool        is_working_autonomously = false;

    public      float       cameraSpeed_mouse       = 10f;
    public      float       cameraSpeed_controller  = 10f;
    public      float       xLimit_upper            = 60f;
    public      float       xLimit_lower            = 60f;
    public      float       dilation                = 10f;
    private     float       currentX                = 0f;
    private     float       currentY                = 0f;
    private     float       old_hor                 = 0f;
    private     float       old_ver                 = 0f;

    private Vector3 facingDirection;
    private Transform tr;
    private Camera cam;

    void Awake()
    {
        tr = transform;
        cam = GetComponentInChildren<Camera>();
    }

    void Update()
    {
        if (!is_working_autonomously) return;

        // Mouse Y goes in as horizontal and Mouse X as vertical: the first argument drives
        // currentX, the pitch about X, and the second drives currentY, the yaw.
        Set_Input(Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"));       
    }

    public void Set_Input(float horizontal, float vertical, float modifier)
    {
        Set_Input(horizontal * modifier, vertical * modifier);
    }

    public void Set_Input(float horizontal, float vertical)
    {
        if (is_frozen) return;

        float hor = horizontal;
        float ver = vertical;

        if (invert_X) hor *= -1;
        if (invert_Y) ver *= -1;

        old_hor = Mathf.Lerp(old_hor, hor, Time.deltaTime * dilation);
        old_ver = Mathf.Lerp(old_ver, ver, Time.deltaTime * dilation);

        // Mouse axes are per-frame deltas, so only the controller speed is multiplied by
        // deltaTime.
        float cameraSpeed = 0f;
        if (_Input_Type == Input_Type.mouse)
        {
            cameraSpeed = cameraSpeed_mouse;
        }
        else
        {
            cameraSpeed = cameraSpeed_controller;
            cameraSpeed *= Time.deltaTime;
        }

        currentX += old_hor * cameraSpeed;
        currentY += old_ver * cameraSpeed;
        currentX = Mathf.Clamp(currentX, -xLimit_upper, xLimit_lower);

        // Applying the yaw alone first lets tr.forward be read as the level facing direction
        // before the pitch is added back.
        tr.localRotation = Quaternion.Euler(new Vector3(0.0f, currentY, 0.0f));
        facingDirection = tr.forward;
        tr.localRotation = Quaternion.Euler(new Vector3(currentX, currentY, 0.0f));
    }

    public void Set_FOV(float _fov)
    {
        cam.fieldOfView = _fov;
    }

    public void RotateTowardsDirection(Vector3 direction, float speed)
    {
        float angle = Vectorf.Get_Signed_Angle(GetFacingDirection(), direction, GetUpVector());

        float sign = Mathf.Sign(angle);
        // The turn rate grows with the remaining angle. For example, angle 45, speed 90 and 0.02 s
        // give 0.9 degrees this frame.
        float rotationAmount = Time.deltaTime * speed * sign * Mathf.Abs(angle / 90);

        if (Mathf.Abs(angle) > 90)
        {
            // Past 90 degrees the factor uses 180 minus the angle, so 170 degrees turns at the
            // same rate as 10.
            rotationAmount = Time.deltaTime * speed * sign * (Mathf.Abs(180 - Mathf.Abs(angle)) / 90);
        }

        if (Mathf.Abs(rotationAmount) > Mathf.Abs(angle)) rotationAmount = angle;

        currentY += rotationAmount;
        tr.localRotation = Quaternion.Euler(new Vector3(0f, currentY, 0.0f));
        facingDirection = tr.forward;
        tr.localRotation = Quaternion.Euler(new Vector3(currentX, currentY, 0.0f));
    }

    public Vector3 GetFacingDirection() { return facingDirection; }
    public Vector3 GetForwardVector() { return tr.forward; }
    public Vector3 GetRightVector() { return tr.right; }
    /// <summary>
    /// Clears the local rotation for a moment to read the parent's up, so the result ignores this
    /// rig's own pitch and yaw, then restores the world rotation.
    /// </summary>
    public Vector3 GetUpVector()
    {
        Quaternion _rot = tr.rotation;
        tr.localRotation = Quaternion.identity;
        Vector3 v = transform.up;
        tr.rotation = _rot;
        return v;
    }
}
