/*
 * Samples the frame rate and shows it in an on-screen box. With only_show_fps off, keys U, I, O,
 * P, J and K set Application.targetFrameRate, T and G step it down or up, and the target is shown
 * as well.
 */
using UnityEngine;

public class FPS_Forcer : MonoBehaviour
{
	private float fps;
	private float current_time;

	public bool only_show_fps	= true;
	public float interval		= 0.1f;

	void Start ()
	{
	}
	
	void Update ()
	{
		current_time += Time.deltaTime;
		
		// Recomputes at most once per interval of accumulated deltaTime. After a long frame the
		// loop repeats, but every pass gives the same value.
		while(current_time > interval) // I don't like recalculating fps every frame
		{
			current_time -= interval;
			
			fps = 1 / Time.smoothDeltaTime;
			// Truncates to two decimals: 59.9988 becomes 5999.88, then 5999, then 59.99.
			fps *= 100;
			fps = (int)fps;
			fps /= 100;
		}
		
		if(only_show_fps)
			return;
		
		if(Input.GetKeyDown(KeyCode.U))
			Application.targetFrameRate = 0;
		if(Input.GetKeyDown(KeyCode.I))
			Application.targetFrameRate = 62;
		if(Input.GetKeyDown(KeyCode.O))
			Application.targetFrameRate = 30;
		if(Input.GetKeyDown(KeyCode.P))
			Application.targetFrameRate = 100;
		if(Input.GetKeyDown(KeyCode.J))
			Application.targetFrameRate = 50;
		if(Input.GetKeyDown(KeyCode.K))
			Application.targetFrameRate = 70;
		if(Input.GetKeyDown(KeyCode.T))
			Application.targetFrameRate--;
		if(Input.GetKeyDown(KeyCode.G))
			Application.targetFrameRate++;
	}
	
	void OnGUI () // Display information on screen for debugging
	{
		GUILayout.BeginArea(new Rect(0, 0, Screen.width / 5,  Screen.height));
		GUILayout.BeginVertical("box");

		if(!only_show_fps)
		{
			GUILayout.Box("Current Target FPS: ");
			GUILayout.Box(Application.targetFrameRate.ToString());
		}
			
		GUILayout.Box("Current FPS: ");
		GUILayout.Box(fps.ToString());

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
