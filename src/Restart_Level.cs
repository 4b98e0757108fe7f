using UnityEngine;

public class Restart_Level : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
		// GetKey, not GetKeyDown: holding R reloads the scene every frame.
		if(Input.GetKey(KeyCode.R))
			Application.LoadLevel(Application.loadedLevel);
	}
}
