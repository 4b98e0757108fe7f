using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Moving_Rigidbody : MonoBehaviour 
{
    public List<Transform> waypoints = new List<Transform>();
    public float move_speed = 10f;
    public float wait_time = 1f;
    public bool is_reversed = false;

    bool is_frozen = false;
    Rigidbody _rigidbody;
    Trigger_Area _trigger;

    int current_waypoint_index = 0;
    Transform current_waypoint;

    // Use this for initialization
	void Start () 
    {
        _rigidbody = GetComponent<Rigidbody>();
        _trigger = GetComponentInChildren<Trigger_Area>();
        current_waypoint = waypoints[current_waypoint_index];
        StartCoroutine(Wait_Routine());
	}
	
	// Update is called once per frame
	void FixedUpdate () 
    {
        // Frozen while waiting at a waypoint; Wait_Routine clears the flag after wait_time.
        if (is_frozen) return;

        Vector3 remaining_distance = current_waypoint.position - transform.position;

        Vector3 next_position = remaining_distance.normalized;
        next_position *= move_speed * Time.deltaTime;

        // Clamps the last step so the platform lands exactly on the waypoint instead of
        // overshooting; a tiny remainder, which normalized turns into zero, counts too.
        if (move_speed * Time.deltaTime >= remaining_distance.magnitude)
        {
            next_position = remaining_distance;
            Update_Waypoint();
        }

        _rigidbody.MovePosition(_rigidbody.position + next_position);

        // Riders in the trigger are moved by the platform's step, on top of their own velocity.
        foreach(Rigidbody rigid in _trigger.rigidbodies)
        {
            rigid.position += next_position;
        }
	}

    void Update_Waypoint()
    {
        if (is_reversed)
        {
            current_waypoint_index--;
        }
        else
        {
            current_waypoint_index++;
        }
        
        // Wraps in either direction so the route loops: past the end goes to 0, below 0 goes to
        // the last waypoint.
        if (current_waypoint_index >= waypoints.Count) 
            current_waypoint_index = 0;
        
        if (current_waypoint_index < 0) 
            current_waypoint_index = waypoints.Count-1;
        
        current_waypoint = waypoints[current_waypoint_index];

        is_frozen = true;
    }

    IEnumerator Wait_Routine()
    {
        while(true)
        {
            if (is_frozen)
            {
                yield return new WaitForSeconds(wait_time);
                is_frozen = false;
            }
            else
            {
                yield return null;
            }
        }
    }
}
