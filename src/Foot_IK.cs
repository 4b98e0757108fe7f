/*
 * Plants a humanoid's feet on the ground through Animator IK. In OnAnimatorIK each foot casts a
 * ray down from one unit above it. A hit sets that foot's IK target just above the hit point and
 * blends its position weight toward 1. A miss keeps the last target and blends the weight toward
 * 0. With ikActive off, the foot and look-at weights are zeroed.
 */
using UnityEngine;

public class Foot_IK : MonoBehaviour
{

    protected Animator animator;

    public bool ikActive = false;
    public Transform lookObj = null;
    public Transform foot_right = null;
    public Transform foot_left = null;
    /// <summary>
    /// Last hit-based target for each foot, reused as the goal while its ray misses, so the foot
    /// does not jump while its weight fades out.
    /// </summary>
    private Vector3 old_right;
    private Vector3 old_left;
    /// <summary>
    /// Blend rate for the position weights: each IK pass moves a weight by deltaTime times this
    /// share of its gap to 0 or 1.
    /// </summary>
    public float dilation = 10;

    private float position_weight_right = 1f;
    private float position_weight_left = 1f;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    //a callback for calculating IK
    void OnAnimatorIK()
    {
        if (!animator) return;

        if (ikActive)
        {
            Vector3 point_right = Vector3.zero;
            Vector3 point_left = Vector3.zero;

            bool hit_one = false;
            bool hit_two = false;

            RaycastHit hit;
            // Starting one unit above the foot and casting 1.1 units reaches 0.1 below it, so
            // ground is found whether the foot hovers or sinks slightly.
            if (Physics.Raycast(foot_right.position + transform.up, -transform.up, out hit, 1.1f))
            {
                // The 0.1 lift keeps the foot target above the surface instead of inside it.
                point_right = hit.point + transform.up * .1f;
                old_right = point_right;
                hit_one = true;
            }

            if (Physics.Raycast(foot_left.position + transform.up, -transform.up, out hit, 1.1f))
            {
                point_left = hit.point + transform.up * .1f;
                old_left = point_left;
                hit_two = true;
            }

            // Set the look target position, if one has been assigned
            if (lookObj != null)
            {
                animator.SetLookAtWeight(1f);
                animator.SetLookAtPosition(lookObj.position);
            }

            if (hit_one)
            {
                position_weight_right = Mathf.Lerp(position_weight_right, 1f, Time.deltaTime * dilation);
                animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
                animator.SetIKPosition(AvatarIKGoal.RightFoot, point_right);
            }
            else
            {
                position_weight_right = Mathf.Lerp(position_weight_right, 0f, Time.deltaTime * dilation);
                animator.SetIKPosition(AvatarIKGoal.RightFoot, old_right);
            }

            if (hit_two)
            {
                position_weight_left = Mathf.Lerp(position_weight_left, 1f, Time.deltaTime * dilation);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
                animator.SetIKPosition(AvatarIKGoal.LeftFoot, point_left);
            }
            else
            {
                position_weight_left = Mathf.Lerp(position_weight_left, 0f, Time.deltaTime * dilation);
                animator.SetIKPosition(AvatarIKGoal.LeftFoot, old_left);
            }

            animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, position_weight_right);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, position_weight_left);
        }

        //if the IK is not active, set the position and rotation of the feet and head back to the original position
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0);
            animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0);
            animator.SetLookAtWeight(0);
        }
    }
}
