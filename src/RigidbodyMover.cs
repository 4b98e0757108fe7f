/*
 * Wraps a Rigidbody whose velocity is set directly and sorts every contact it touches. Each
 * collision callback casts a ray from the body toward each contact point against the other
 * collider, takes the normal found, and classes it as ground, ceiling or side by its angle to the
 * body's up axis. SetSpeed assigns the velocity and clears the flags, so they cover the contacts
 * reported since that call. OnImpact receives each collision's relative velocity and averaged
 * normal.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(Collider))]
[RequireComponent (typeof(Rigidbody))]
public class RigidbodyMover : MonoBehaviour
{
     /// <remarks>
     /// Must have a RigidBody and Collider in the same GameObject.
     /// </remarks>

    public bool        isDebug;

    /// <summary>
    /// A contact whose normal lies within angle_top of straight down counts as ceiling; one within
    /// angle_ground of up counts as ground.
    /// </summary>
    public float       angle_top = 30f;
    public float       angle_ground = 40f;

    private bool       isGrounded;
    private bool       isTouchingSides;
    private bool       isTouchingCeiling;

    public delegate void OnImpactMethod(Vector3 relativeVelocity, Vector3 surfaceNormal);
    public                    event OnImpactMethod OnImpact;

    private Rigidbody rig;
    private Transform tr;

    /// <summary>
    /// Ground normals seen since the last SetSpeed. GetAverageGroundNormal sums and normalizes
    /// them, and returns zero when there are none.
    /// </summary>
    private List<Vector3> listOfGroundNormals = new List<Vector3>();

    public CollisionDetectionMode collision_detection_mode = CollisionDetectionMode.Continuous;

    void Awake()
    {
        rig = GetComponent<Rigidbody>();
        tr = transform;

        rig.useGravity = false;
        rig.freezeRotation = true;                  // We will be changing the up vector manually, not through physics.
        rig.collisionDetectionMode = collision_detection_mode;
    }

    void FixedUpdate()
    {
        // Keeping the body awake means a resting character still gets OnCollisionStay calls, which
        // refresh the flags.
        rig.WakeUp();
    }

    public void SetSpeed(Vector3 newSpeed)
    {
        rig.velocity = newSpeed;
        ResetCollisionFlags();
    }

    public bool IsGrounded() { return isGrounded; }
    public bool IsTouchingSides() { return isTouchingSides; }
    public bool IsTouchingCeiling() { return isTouchingCeiling; }

    public Vector3 GetAverageGroundNormal()
    {
        if (listOfGroundNormals.Count == 0) return Vector3.zero;

        Vector3 groundNormal = Vector3.zero;
        foreach(Vector3 normal in listOfGroundNormals)
        {
            groundNormal += normal;
        }

        return groundNormal.normalized;
    }



    void OnCollisionEnter(Collision col)
    {
        ProcessCollision(col);
    }

    void OnCollisionStay(Collision col)
    {
        ProcessCollision(col);
    }

    private void ResetCollisionFlags()
    {
        isGrounded = false;
        isTouchingCeiling = false;
        isTouchingSides = false;

        listOfGroundNormals.Clear();
    }

    private void ProcessCollision(Collision col)
    {
        Vector3 normal = Vector3.zero;
        foreach(ContactPoint contact in col.contacts)
        {
            Vector3 surfaceNormal = GetSurfaceNormal(contact);

            normal += surfaceNormal;
            ProcessNormal(surfaceNormal);
        }

        // With no contacts the summed normal stays zero and is passed to OnImpact as it is.
        if (col.contacts.Length > 0)
        {
            normal /= col.contacts.Length;
            normal.Normalize();
        }

        if (isDebug)
        {
            Debug.DrawLine(col.contacts[0].point, col.contacts[0].point + normal, Color.cyan, Time.fixedDeltaTime * 1.0001f);
        }
            

        if (OnImpact != null)
        {
            OnImpact(col.relativeVelocity, normal);
        }
    }

    void ProcessNormal(Vector3 _normal)
    {
        float angle = Vector3.Angle(GetUpVector(), _normal);

        // Is the normal enough aligned with the e. up vector ? A zero normal is a side contact.
        if (_normal != Vector3.zero && angle < angle_ground)
        {
            isGrounded = true;
            listOfGroundNormals.Add(_normal);
        }
        // Is the normal enough aligned with the opposite of our e. up vector ?
        else if (angle > 180f - angle_top)
        {
            isTouchingCeiling = true;
        }
        else
        {
            isTouchingSides = true;
        }
    }

    private Vector3 GetUpVector()
    {
        return tr.up;
    }

    private Vector3 GetSurfaceNormal(ContactPoint collisionPoint)
    {
        RaycastHit hit;
        // Aiming from the body's position at the contact and raycasting only the other collider
        // gives the normal of the face the ray strikes. A miss within 100 units yields zero, which
        // ProcessNormal treats as a side contact.
        Ray ray = new Ray(tr.position, collisionPoint.point - tr.position);

        if (isDebug) {Debug.DrawRay(ray.origin, ray.direction, Color.red, Time.fixedDeltaTime * 1.02f);}

        if (collisionPoint.otherCollider.Raycast(ray, out hit, 100f))
        {
            return hit.normal;
        }
        else return Vector3.zero;
    }
}
