/*
 * Switches the player between first and third person. E pulls the camera back behind the player
 * over distance_change_time seconds and shows the body mesh. Q brings the camera in to the head
 * and hides the mesh. Each switch also updates the controller's camera rotation and speeds and
 * resets the transform smoother.
 */
using UnityEngine;
using System.Collections;

public class First_Third_Person_Switcher : MonoBehaviour 
{
    public float distance_change_time = 2f;
    public Transform cam;
    public Generic_Controller controller;
    public SkinnedMeshRenderer mesh;
    public Smooth_Transform smoother;

	// Use this for initialization
	void Start () 
    {
        Switch_To_First_Person(true);
    }
	
	// Update is called once per frame
	void Update () 
    {
        if(Input.GetKeyDown(KeyCode.E))
        {
            Switch_To_Third_Person();
        }

        if(Input.GetKeyDown(KeyCode.Q))
        {
            Switch_To_First_Person(false);
        }
	}

    public void Switch_To_First_Person(bool immediate)
    {
        // Stops any distance change still running, so two coroutines never move the camera at
        // once.
        StopAllCoroutines();

        if(immediate)
        {
            cam.localPosition = new Vector3(0, 0, 0);
            mesh.enabled = false;
        }
        else
        {
            StartCoroutine(Change_Camera_Distance(0));
        }
        controller.Set_Rotate_Camera_Toward_Movement_Direction(false);
        controller.Change_Movement_Speed(5,10);
        smoother.Reset();
        smoother.enabled = false; 
    }

    public void Switch_To_Third_Person()
    {
        StopAllCoroutines();
        StartCoroutine(Change_Camera_Distance(-2.5f));
        controller.Set_Rotate_Camera_Toward_Movement_Direction(true);
        controller.Change_Movement_Speed(2, 6);
        smoother.Reset();
        smoother.enabled = true;
    }

    IEnumerator Change_Camera_Distance(float new_distance)
    {
        float start_time = Time.time;
        float start_distance = cam.localPosition.z;

        // The mesh is shown at the start of a move outward but hidden only after a move to zero
        // ends, so the body stays visible throughout the zoom.
        if (new_distance != 0) mesh.enabled = true;

        while (Time.time - start_time <= distance_change_time)
        {
            // Maps elapsed time to 0..1; with the 2 s default, 1 s gives 0.5, which SmoothStep
            // eases to the midpoint between the two distances.
            float ratio = Mathf.InverseLerp(0, distance_change_time, Time.time - start_time);
            cam.localPosition = new Vector3(0, 0, Mathf.SmoothStep(start_distance, new_distance, ratio));
            yield return null;
        }


        if (new_distance == 0) 

            mesh.enabled = false;
    }
}
