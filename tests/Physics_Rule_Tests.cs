/*
 * Builds small scenes by hand through Player_Loop instead of a named host scene, then reads Sensor
 * and RigidbodyMover results directly. Load clears the loop, runs the build callback and steps
 * three frames, so every component has started and cast before the first assertion. Frames steps
 * again after a layer, mask or gravity change. Block makes box colliders and Probe makes a
 * downward sensor.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The casts and contacts the physics tools rest on, through Sensor and RigidbodyMover.
/// </summary>
public class Physics_Rule_Tests
{
	/// <summary>
	/// Size is the full extent, so a height-1 box centred at y -0.5 has its top at y 0; tilt_z
	/// turns it about the z axis only.
	/// </summary>
	static GameObject Block(string name, Vector3 position, Vector3 size, float tilt_z = 0f)
	{
		var g = new GameObject(name);
		g.transform.position = position;
		g.transform.rotation = Quaternion.Euler(0, 0, tilt_z);
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	static Sensor Probe(Vector3 position, bool sphere)
	{
		var g = new GameObject("Probe");
		g.transform.position = position;
		Sensor sensor = g.AddComponent<Sensor>();
		sensor.direction = Sensor.Direction.Down;
		sensor.length = 10f;
		// The cast type is set by field name through Host.Assign; length 10 reaches ground up to
		// 10 below the probe.
		if (sphere) Host.Assign(sensor, "type", "Spherecast");
		return sensor;
	}

	static void Load(System.Action build)
	{
		Player_Loop.Reset();
		Player_Loop.Load_Scene(build);
		Frames(3);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Player_Loop.Run_Frame();
	}

	[Fact]
	public void Sensor_Skips_Its_Own_Box_Triggers_And_Masked_Layers()
	{
		Sensor sensor = null;
		GameObject ground = null;
		Load(() =>
		{
			// With the probe at y 5 and this top at y 0, the expected distance is 5, even though
			// the trigger box at y 2 lies in the ray's path.
			ground = Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
			Block("Trigger", new Vector3(0, 2, 0), new Vector3(2, 1, 2)).GetComponent<Collider>().isTrigger = true;
			sensor = Probe(new Vector3(0, 5, 0), false);
			// The ray starts inside the probe's own box.
			sensor.gameObject.AddComponent<BoxCollider>();
		});
		Assert.True(sensor.Has_Detected_Hit());
		Assert.Equal(5f, sensor.Get_Distance(), 3);
		Assert.Same(ground.GetComponent<Collider>(), sensor.Get_Collider());
		Assert.Equal(Vector3.up, sensor.Get_Normal());
		// On layer 9 the ground no longer matches the sensor's layermask, so the hit is lost until
		// the mask becomes 1 << 9.
		ground.layer = 9;
		Frames(3);
		Assert.False(sensor.Has_Detected_Hit());
		sensor.layermask = 1 << 9;
		Frames(3);
		Assert.True(sensor.Has_Detected_Hit());
	}

	[Fact]
	public void Sphere_Cast_Finds_An_Edge_The_Ray_Misses_And_Adds_Its_Radius()
	{
		Sensor ray = null, sphere = null;
		Load(() =>
		{
			Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(2, 1, 2));
			// The block spans x from -1 to 1, so a ray at x 1.1 passes beside it while the sphere
			// can still reach the edge.
			ray = Probe(new Vector3(1.1f, 3, 0), false);
			sphere = Probe(new Vector3(1.1f, 3, 0.1f), true);
		});
		Assert.False(ray.Has_Detected_Hit());
		Assert.True(sphere.Has_Detected_Hit());
		// The sphere of radius 0.2 touches the top edge at x = 1 a little above the top.
		Assert.Equal(3f - Mathf.Sqrt(0.04f - 0.01f) + 0.2f, sphere.Get_Distance(), 3);
		// The reported position is the contact point on the edge, not the sphere's centre.
		Assert.Equal(new Vector3(1f, 0f, 0.1f), sphere.Get_Position());
	}

	[Fact]
	public void Body_On_A_Slope_Gets_The_Slope_Normal_From_Its_Contacts()
	{
		RigidbodyMover mover = null;
		Load(() =>
		{
			Block("Slope", Vector3.zero, new Vector3(20, 1, 20), 20f);
			var body = new GameObject("Body");
			body.transform.position = new Vector3(0, 2, 0);
			body.AddComponent<Rigidbody>();
			body.AddComponent<CapsuleCollider>();
			mover = body.AddComponent<RigidbodyMover>();
		});
		// Set after Load, so gravity is on for the 60 frames in which the capsule lands on a box
		// tilted 20 degrees.
		mover.GetComponent<Rigidbody>().useGravity = true;
		Frames(60);
		Vector3 slope_normal = Quaternion.Euler(0, 0, 20) * Vector3.up;
		Assert.True(mover.IsGrounded());
		Assert.False(mover.IsTouchingSides());
		Assert.Equal(0f, Vector3.Angle(slope_normal, mover.GetAverageGroundNormal()), 1);
	}
}
