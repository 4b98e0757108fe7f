using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject prefab;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKey(KeyCode.Q))
        {
            // Spawns one object every frame while Q is held, two units from the spawner in a
            // random direction.
            Instantiate(prefab, transform.position + Random.onUnitSphere * 2.0f, Quaternion.identity);
        }
	}
}
