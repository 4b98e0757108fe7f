using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes of the physics tools: triggers, sensors, the hover car, gravity zones, the moving
/// platform, the spawner and the Y catcher.
/// </summary>
public static partial class Scenes
{
	static Rigidbody Body(GameObject g, bool use_gravity)
	{
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = use_gravity;
		return body;
	}

	static void Trigger_Box(GameObject g, Vector3 size)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
	}

	// A ball drifts through the trigger along x, the ignored one along z.
	static void Detection()
	{
		Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20), Vector3.zero);
		GameObject trigger = Make("Trigger", null, new Vector3(0, 0.5f, 0));
		trigger.AddComponent<BoxCollider>();
		trigger.AddComponent<MeshRenderer>();
		Detection_Trigger detection = trigger.AddComponent<Detection_Trigger>();
		foreach (string name in new[] { "Ball", "Ignored" })
		{
			GameObject ball = Make(name, null, name == "Ball" ? new Vector3(-3, 0.5f, 0) : new Vector3(0, 0.5f, 3));
			Body(ball, false);
			SphereCollider sphere = ball.AddComponent<SphereCollider>();
			// Only the Ignored ball's collider goes on ignore_list, and the Ball is left to be
			// detected.
			if (name == "Ignored") detection.ignore_list.Add(sphere);
		}
	}

	// Two probes over a block, one casting a ray and one a sphere.
	static void Sensor()
	{
		Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(4, 1, 4), Vector3.zero);
		foreach (string name in new[] { "Probe_Ray", "Probe_Sphere" })
		{
			GameObject probe = Make(name, null, new Vector3(-5, 2, name == "Probe_Ray" ? 0 : 1));
			probe.AddComponent<MeshRenderer>();
			global::Sensor sensor = probe.AddComponent<global::Sensor>();
			sensor.direction = global::Sensor.Direction.Down;
			sensor.length = 3f;
			// This is set by name through Host.Assign, which also reaches a non-public field and
			// parses the enum name.
			if (name == "Probe_Sphere") Host.Assign(sensor, "type", "Spherecast");
			Sensor_Test test = probe.AddComponent<Sensor_Test>();
			test._sensor = sensor;
			test._text = probe.AddComponent<TextMesh>();
		}
	}

	// A hover car on four downward sensors.
	static void Car()
	{
		Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), Vector3.zero);
		GameObject car = Make("Car", null, new Vector3(0, 1, 0));
		Body(car, true);
		car.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 2);
		car.AddComponent<MeshRenderer>();
		Sensor_Test_Car hover = car.AddComponent<Sensor_Test_Car>();
		hover.turn_speed = 5f;
		hover.ang_drag = 2f;
		var sensors = new List<global::Sensor>();
		foreach (string name in new[] { "Sensor_Front_Left", "Sensor_Front_Right", "Sensor_Back_Left", "Sensor_Back_Right" })
		{
			// The sensors sit 0.4 to each side and 0.8 fore and aft. That keeps them inside the 1
			// by 2 collider footprint (half sizes 0.5 and 1), near its corners.
			var position = new Vector3(name.EndsWith("Left") ? -0.4f : 0.4f, 0, name.Contains("Front") ? 0.8f : -0.8f);
			global::Sensor sensor = Make(name, car.transform, position).AddComponent<global::Sensor>();
			sensor.direction = global::Sensor.Direction.Down;
			sensors.Add(sensor);
		}
		// The list order follows the names array: front left, front right, back left, back right.
		hover._sensor_front_left = sensors[0];
		hover._sensor_front_right = sensors[1];
		hover._sensor_back_left = sensors[2];
		hover._sensor_back_right = sensors[3];
	}

	// A body drifts through a gravity tube along z; another through a zone that
	// turns it upside down.
	static void Gravity()
	{
		GameObject tube = Make("Tube", null, new Vector3(0, 5, 0));
		Trigger_Box(tube, new Vector3(4, 4, 10));
		tube.AddComponent<Gravity_Warbler>();
		GameObject zone = Make("Flip_Zone", null, new Vector3(20, 5, 0));
		Trigger_Box(zone, new Vector3(4, 4, 4));
		GameObject direction = Make("Gravity_Direction", zone.transform, Vector3.zero);
		// Turned 180 about z, this object's up axis points to world down.
		direction.transform.localRotation = Quaternion.Euler(0, 0, 180);
		zone.AddComponent<Rotate_Objects>().gravity_direction = direction.transform;
		foreach (string name in new[] { "Tube_Body", "Flipper" })
		{
			// Both start outside their zones. The tube spans z -5 to 5 and the flip zone -2 to 2,
			// so Tube_Body at -8 and Flipper at -6 are clear of them.
			GameObject body = Make(name, null, name == "Flipper" ? new Vector3(20, 5, -6) : new Vector3(-1, 5, -8));
			Body(body, false);
			body.AddComponent<CapsuleCollider>();
			OrbitCamera orbit = Make(name + "_Camera", body.transform, Vector3.zero).AddComponent<OrbitCamera>();
			orbit.is_working_autonomously = true;
		}
	}

	// A kinematic platform loops through three waypoints; a player stands on it.
	static void Platform()
	{
		GameObject rider = Make("Rider", null, new Vector3(0, 1.3f, 0));
		Body(rider, false);
		rider.AddComponent<CapsuleCollider>();
		rider.AddComponent<RigidbodyMover>();
		rider.AddComponent<Basic_FPS_Controller>();
		GameObject platform = Make("Platform", null, Vector3.zero);
		Body(platform, false).isKinematic = true;
		platform.AddComponent<BoxCollider>().size = new Vector3(4, 0.5f, 4);
		platform.AddComponent<MeshRenderer>();
		Moving_Rigidbody mover = platform.AddComponent<Moving_Rigidbody>();
		mover.move_speed = 2f;
		foreach (Vector3 point in new[] { Vector3.zero, new Vector3(6.5f, 0, 0), new Vector3(6.5f, 0, 6.5f) })
			mover.waypoints.Add(Make("Waypoint_" + mover.waypoints.Count, null, point).transform);
		// In platform space the area spans y 0.25 to 2.25, from the platform's top face (half
		// height 0.25) upward.
		GameObject area = Make("Platform_Area", platform.transform, new Vector3(0, 1.25f, 0));
		Trigger_Box(area, new Vector3(4, 2, 4));
		area.AddComponent<Trigger_Area>();
	}

	// Q spawns sparks that destroy themselves; a ball falls and is caught.
	static void Spawner()
	{
		GameObject prefab = Player_Loop.Prefab("Spark", spark =>
		{
			spark.AddComponent<MeshRenderer>();
			spark.AddComponent<TimedSelfDestruction>().timeToDestruction = 1f;
		});
		Make("Spawner", null, new Vector3(0, 1, 0)).AddComponent<global::Spawner>().prefab = prefab;
		GameObject reset_point = Make("Reset_Point", null, new Vector3(5, 5, 0));
		GameObject faller = Make("Faller", null, new Vector3(5, 5, 0));
		Body(faller, true);
		faller.AddComponent<SphereCollider>();
		Y_Catcher catcher = faller.AddComponent<Y_Catcher>();
		catcher.y_limit = -10f;
		catcher.reset_transform = reset_point.transform;
	}
}
