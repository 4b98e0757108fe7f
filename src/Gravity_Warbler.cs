/*
 * Turns rigidbodies inside its trigger so that their up axis points at this object's forward axis.
 * Enter and exit events maintain the list of bodies. Update turns each listed body toward the
 * nearest point on that axis. On exit a body is turned back to world up and keeps only its yaw.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gravity_Warbler : MonoBehaviour 
{
    public float tube_length = 10f;

    List<Rigidbody> rigidbodies = new List<Rigidbody>();

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // A body destroyed inside the trigger sends no exit, so it is dropped here.
        rigidbodies.RemoveAll(rigid_body => rigid_body == null);
        foreach(Rigidbody rigid_body in rigidbodies)
        {
            // Projects the body's offset onto the forward direction and adds the origin back,
            // giving the closest point on the infinite line along forward.
            Vector3 position_on_line = Vector3.Project(rigid_body.transform.position - transform.position, 
                                                       (transform.position + transform.forward * tube_length) - transform.position) + transform.position;

            // The direction from the body to that point becomes the body's new up.
            Rotate_Rigidbody(rigid_body.transform, (position_on_line - rigid_body.transform.position).normalized);
        }
	}

    void OnTriggerEnter(Collider col)
    {
        Rigidbody rigid = col.GetComponent<Rigidbody>();

        if (!rigid) return;

        rigidbodies.Add(rigid);
    }

    void OnTriggerExit(Collider col)
    {
        Rigidbody rigid = col.GetComponent<Rigidbody>();

        if (!rigid) return;

        rigidbodies.Remove(rigid);

        Rotate_Rigidbody(rigid.transform, Vector3.up);

        // Zeroing pitch and roll keeps only the heading, so the body stands upright after it
        // leaves.
        Vector3 euler_angles = rigid.rotation.eulerAngles;
        euler_angles.z = 0;
        euler_angles.x = 0;

        rigid.rotation = Quaternion.Euler(euler_angles);
    }

    void Rotate_Rigidbody( Transform t, Vector3 target_direction)
    {
        Rigidbody rigid = t.GetComponent<Rigidbody>();

        target_direction.Normalize();

        bool is_overturned = false;

        // Up nearly opposite the target makes FromToRotation's axis arbitrary, so the spin is
        // taken around the camera facing direction instead, or the body's forward without a camera.
        if(Vector3.Dot(t.up, target_direction)  < -0.001f)
        {
            is_overturned = true;
        }

        Quaternion q = Quaternion.FromToRotation(t.up, target_direction);

        Quaternion target_q = q * t.rotation;

        if(is_overturned)
        {
            OrbitCamera orbit = t.GetComponentInChildren<OrbitCamera>();
            Vector3 hack_axis = orbit ? orbit.GetFacingDirection() : t.forward;

            // The counter rotation has the same axis as q and an angle of q's angle minus 180; for
            // a 170 degree q it is minus 10 degrees.
            Quaternion inverted_rotation = Get_Counter_Rotation(q);

            // target_q becomes the 180 degree spin about hack_axis applied to the current
            // rotation, followed by the counter rotation.
            Quaternion axis_spin = Quaternion.AngleAxis(180f, hack_axis);
            target_q = axis_spin * t.rotation;
            target_q = inverted_rotation * target_q;


        }

        rigid.MoveRotation(target_q);
    }

    Quaternion Get_Counter_Rotation(Quaternion q)
    {
        Vector3 axis;
        float angle;

        q.ToAngleAxis(out angle, out axis);

        Quaternion new_q = Quaternion.AngleAxis(Mathf.Sign(angle) * 180, axis);

        return q * Quaternion.Inverse(new_q);
    }
}
