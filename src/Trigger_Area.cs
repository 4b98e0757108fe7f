/*
 * Tracks the Rigidbodies of colliders inside this trigger, adding one on enter and removing one
 * matching entry on exit.
 */
using UnityEngine;

using System.Collections.Generic;

public class Trigger_Area : MonoBehaviour {

	public List<Rigidbody> rigidbodies = new List<Rigidbody>();
	
	void Start () {
	
	}

	void OnTriggerEnter(Collider col)
	{
		if(col.attachedRigidbody != null)
		{
			rigidbodies.Add(col.attachedRigidbody);
		}
		
	}
    void OnTriggerExit(Collider col)
	{
		if(col.attachedRigidbody != null)
		{
			rigidbodies.Remove(col.attachedRigidbody);
		}
	}
}
