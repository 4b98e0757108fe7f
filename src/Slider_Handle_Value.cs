/*
 * Shows a float on this object's Text rounded to two decimals, so 0.456 is shown as 0.46.
 */
using UnityEngine;

using UnityEngine.UI;

public class Slider_Handle_Value : MonoBehaviour {

	Text text;
	
	void Awake()
	{
		text = GetComponent<Text>();
	}
	
	public void Update_Value(float f)
	{
		if(text == null)
		{
			text = GetComponent<Text>();
		}
		
		f *= 100.0f;
		f = Mathf.Round(f);
		f /= 100.0f;
		
		text.text = f.ToString();
	}
}
