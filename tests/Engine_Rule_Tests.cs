using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Writes down each message the loop sends it, in order.
/// </summary>
public class Recorder : MonoBehaviour
{
	public static List<string> log = new List<string>();
	public Transform partner;
	public float speed = 1f;
	int fixed_steps;

	void Awake() { log.Add("Awake " + name); }
	void Start() { log.Add("Start " + name); StartCoroutine(Routine()); }
	void FixedUpdate() { log.Add("FixedUpdate " + Time.deltaTime); }
	void Update() { log.Add("Update"); }
	void LateUpdate() { log.Add("LateUpdate"); }
	void OnGUI() { log.Add("OnGUI"); }
	void Reset() { log.Add("Reset"); }
	void OnCollisionEnter(Collision c) { log.Add("OnCollisionEnter " + c.contacts[0].otherCollider.name); }
	void OnCollisionStay(Collision c) { log.Add("OnCollisionStay " + c.contacts[0].otherCollider.name); }
	void OnTriggerEnter(Collider c) { log.Add("OnTriggerEnter " + c.name); }
	void OnTriggerExit(Collider c) { log.Add("OnTriggerExit " + c.name); }

	IEnumerator Routine()
	{
		yield return new WaitForFixedUpdate();
		log.Add("after physics");
		yield return null;
		log.Add("after Update");
		yield return new WaitForSeconds(0.5f);
		log.Add("waited " + Time.time);
	}
}

/// <summary>
/// The engine rules the jobs rest on: rotation conventions, the loop's order, coroutines,
/// Instantiate and destroy.
/// </summary>
public class Engine_Rule_Tests
{
	static GameObject Load(params System.Action[] builders)
	{
		Player_Loop.Reset();
		Recorder.log.Clear();
		GameObject made = null;
		Player_Loop.Load_Scene(() =>
		{
			made = new GameObject("First");
			made.AddComponent<Recorder>();
			var child = new GameObject("Child");
			child.transform.parent = made.transform;
			made.GetComponent<Recorder>().partner = child.transform;
			foreach (System.Action build in builders) build();
		});
		return made;
	}

	[Fact]
	public void Euler_Angles_Turn_Z_Then_X_Then_Y_Left_Handed()
	{
		Quaternion q = Quaternion.Euler(90, 90, 0);
		// Pitch 90 points forward down, then yaw 90 carries right onto back.
		Vector3 f = q * Vector3.forward, r = q * Vector3.right;
		Assert.Equal(-1f, f.y, 4);
		Assert.Equal(-1f, r.z, 4);
		Assert.Equal(1f, (Quaternion.Euler(0, 90, 0) * Vector3.forward).x, 4);
		Vector3 e = Quaternion.Euler(30, 200, 10).eulerAngles;
		Assert.Equal(30f, e.x, 3);
		Assert.Equal(200f, e.y, 3);
		Assert.Equal(10f, e.z, 3);
		Assert.Equal(1f, (Quaternion.LookRotation(Vector3.right, Vector3.up) * Vector3.forward).x, 4);
		Assert.Equal(-1f, (Quaternion.FromToRotation(Vector3.up, Vector3.down) * Vector3.up).y, 4);
		Quaternion.AngleAxis(120f, Vector3.up).ToAngleAxis(out float angle, out Vector3 axis);
		Assert.Equal(120f, angle, 3);
		Assert.Equal(1f, axis.y, 4);
	}

	[Fact]
	public void Loop_Sends_Messages_In_Unity_Order()
	{
		Load();
		Assert.Equal(new[] { "Awake First" }, Recorder.log);
		Player_Loop.Run_Frame();
		Assert.Equal(new[] {
			"Awake First", "Start First", "FixedUpdate 0.02", "after physics", "Update", "after Update", "LateUpdate", "OnGUI" }, Recorder.log);
		Host.Find("First").GetComponent<Recorder>().enabled = false;
		Recorder.log.Clear();
		Player_Loop.Run_Frame();
		Assert.Empty(Recorder.log);
	}

	[Fact]
	public void Wait_For_Seconds_Counts_Scaled_Time()
	{
		Load();
		Time.timeScale = 0.5f;
		for (int i = 0; i < 50; i++) Player_Loop.Run_Frame();
		Assert.DoesNotContain(Recorder.log, l => l.StartsWith("waited"));
		for (int i = 0; i < 30; i++) Player_Loop.Run_Frame();
		string waited = Recorder.log.Find(l => l.StartsWith("waited"));
		Assert.InRange(float.Parse(waited.Substring(7)), 0.5f, 0.55f);
	}

	[Fact]
	public void Instantiate_Copies_Fields_And_Children_And_Destroy_Waits_For_Frame_End()
	{
		GameObject first = Load();
		first.GetComponent<Recorder>().speed = 7f;
		var copy = Object.Instantiate(first, new Vector3(1, 2, 3), Quaternion.identity);
		Recorder copied = copy.GetComponent<Recorder>();
		Assert.Equal(7f, copied.speed);
		Assert.Equal(new Vector3(1, 2, 3), copy.transform.GetChild(0).position);
		// A reference inside the copied hierarchy points at the copy's own child.
		Assert.Same(copy.transform.GetChild(0), copied.partner);
		Assert.Equal("Awake First(Clone)", Recorder.log[Recorder.log.Count - 1]);
		Object.Destroy(copy);
		Assert.True(copy);
		Player_Loop.Run_Frame();
		Assert.False(copy);
		Assert.True(copied == null);
	}
}
