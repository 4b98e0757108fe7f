using UnityEngine;

public class Restart_Level : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
		// Once a press: holding R does not reload the scene every frame.
		if(Input.GetKeyDown(KeyCode.R))
			Application.LoadLevel(Application.loadedLevel);
	}
}
