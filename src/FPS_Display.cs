using UnityEngine;
using UnityEngine.UI;

public class FPS_Display : MonoBehaviour {

    public Text _text;

	// Use this for initialization
	void Awake () {
        
	}
	
	// Update is called once per frame
	void Update () {
        // Frames per second from the smoothed frame time, rounded to two decimals: 1/0.016667 =
        // 59.9988 becomes 60.
        float	current = (1 / Time.smoothDeltaTime);

        current *= 100f;
        current = Mathf.Round(current);
        current /= 100f;

        _text.text = current.ToString();

		
	}
}
