/*
 * Key C toggles Time.timeScale between slowTime and 1.0.
 */
using UnityEngine;

public class SloMo : MonoBehaviour
{
	private bool slow;
	public float slowTime = 0.4f;

	void Start ()
	{
	}
	
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.C))
		{
			slow = !slow;
			
			if(slow)
				Time.timeScale = slowTime;
			else
				Time.timeScale = 1.0f;
		}
	}
}
