using UnityEngine;

public class Y_Catcher : MonoBehaviour {

	public float y_limit = -100;
	
	public Transform reset_transform;
	
	Transform t;
	// Use this for initialization
	void Start () {
	
		t = transform;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Also fires every frame while reset_transform itself lies at or below y_limit.
		if(t.position.y <= y_limit)
		{
			t.position = reset_transform.position;
		}		
	}
}
