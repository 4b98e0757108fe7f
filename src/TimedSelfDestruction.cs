/*
 * Destroys its own GameObject timeToDestruction seconds after Start, counted in scaled game time
 * by WaitForSeconds.
 */
using UnityEngine;
using System.Collections;

public class TimedSelfDestruction : MonoBehaviour {

	public float timeToDestruction = 10.0f;
	
	// Use this for initialization
	void Start () {
		StartCoroutine( DestructionRoutine(timeToDestruction) );
	}
	IEnumerator DestructionRoutine(float _time)
	{
		yield return new WaitForSeconds(_time);
		DestroyObject(gameObject);
	}
}
