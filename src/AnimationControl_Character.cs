/*
 * Drives a character Animator from how far a reference transform moved since the previous physics
 * step. The move is split along the parent's up axis into a vertical and a horizontal part. Each
 * part is divided by deltaTime to give a speed, and the model eases round to face the horizontal
 * direction.
 */
using UnityEngine;

public class AnimationControl_Character : MonoBehaviour
{

    /// <remarks>
    /// Simplest way to get the current speed and normalized velocity vector of a moving object.
    /// Useful for many different purposes
    /// </remarks>
    private Vector3 old_position;
    public Transform reference_transform;
    public float     turnSpeed = 10;

    void Start()
    {
        old_position = reference_transform.position;
    }

    void FixedUpdate()
    {
        Vector3 velocity = reference_transform.position - old_position;
        bool is_grounded = transform.root.GetComponentInChildren<Detection_Trigger>().Is_Colliding();
        float vertical_speed = Vectorf.Get_Dot_Amount_From_Vector(velocity, transform.parent.up) / Time.deltaTime;
        velocity = Vectorf.Remove_Dot_Vector(velocity, transform.parent.up);

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so 0.1 units of horizontal motion
        // over 0.02 s gives a speed of 5.
        float speed = velocity.magnitude / Time.deltaTime;

        Vector3 normalized = velocity.normalized;
        // A zero vector means there was no horizontal movement, which leaves LookRotation no
        // direction to face, so the current facing is kept.
        if (normalized != Vector3.zero)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(normalized, transform.parent.up), Time.deltaTime * turnSpeed);
        }


        Animator _animator = GetComponent<Animator>();
        _animator.SetFloat("current_speed", speed);
        _animator.SetBool("is_grounded", is_grounded);
        _animator.SetFloat("current_vertical_speed", vertical_speed);

        old_position = reference_transform.position;

        Color _color = Color.red;
        if (is_grounded) _color = Color.green;

        transform.GetComponentInChildren<SkinnedMeshRenderer>().material.color = _color;
    }
}
