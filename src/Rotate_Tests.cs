/*
 * Test bench for turning a transform's up axis. R and F snap it to world up or world down through
 * Rotate_Routine, and B sets up directly.
 */
using UnityEngine;
using System.Collections;

public class Rotate_Tests : MonoBehaviour 
{
    public float speed = 10f;
    public Vector3 axis = Vector3.up;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Rotate_Routine(transform, Vector3.up);
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            Rotate_Routine(transform, Vector3.down);
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            transform.up = Vector3.up;
        }

	}

    IEnumerator Debug_Routine()
    {
        // Draws forward in green, forward turned 10 degrees about up in cyan, and its counter
        // rotation of minus 170 degrees in red, each for two seconds.
        Debug.DrawRay(transform.position, transform.forward, Color.green, 2f);
        Quaternion q = Quaternion.AngleAxis(10f, transform.up);
        Quaternion q_2 = Get_Counter_Rotation(q);
        Debug.DrawRay(transform.position, q*transform.forward, Color.cyan, 2f);
        Debug.DrawRay(transform.position, q_2 * transform.forward, Color.red, 2f);
        yield break;

    }

    void Rotate_Routine(Transform t, Vector3 target_direction)
    {
        target_direction.Normalize();

        bool is_overturned = false;

        if(Vector3.Angle(t.up, target_direction) > 91f)
        {
            is_overturned = true;
        }

        Quaternion rotation = Quaternion.FromToRotation(t.up, target_direction);

        // Builds the result from the target up and the negated rotated forward, so each call also
        // turns the object to face the opposite way.
        Quaternion target_q = Quaternion.LookRotation(-(rotation * t.forward), target_direction);


        t.rotation = target_q;

        if(is_overturned)
        {
        }
    }

    Quaternion Get_Counter_Rotation(Quaternion q)
    {
        Vector3 axis;
        float angle;

        q.ToAngleAxis(out angle, out axis);

        Quaternion new_q = Quaternion.AngleAxis(Mathf.Sign(angle) * 180, axis);

        // Same axis with the angle minus 180 degrees: a q of 10 degrees gives minus 170.
        return q * Quaternion.Inverse(new_q);
    }
}
