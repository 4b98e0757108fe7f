using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code with the Inspector values a scene file would hold.
/// </summary>
public static partial class Scenes
{
	public static readonly Dictionary<string, Action> all = new Dictionary<string, Action>
	{
		{ "vectors", Vectors },
		{ "orbit", Orbit },
		{ "rotate", Rotate },
		{ "sphere", Sphere },
		{ "tools", Tools },
		{ "detection", Detection },
		{ "sensor", Sensor },
		{ "car", Car },
		{ "gravity", Gravity },
		{ "platform", Platform },
		{ "spawner", Spawner },
		{ "fps", Fps },
		{ "rigidbody_fps", Rigidbody_Fps },
		{ "souls", Souls },
		{ "third_person", Third_Person },
		{ "generic", Generic },
	};

	/// <summary>
	/// A new object under parent (or at the root) at a local position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 position)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		g.transform.localPosition = position;
		return g;
	}

	/// <summary>
	/// A static box of the level, turned by the given Euler angles.
	/// </summary>
	static GameObject Block(string name, Vector3 position, Vector3 size, Vector3 euler)
	{
		GameObject g = Make(name, null, position);
		g.transform.rotation = Quaternion.Euler(euler);
		g.AddComponent<BoxCollider>().size = size;
		g.AddComponent<MeshRenderer>();
		return g;
	}

	// The vector helpers are static; the object only holds the script.
	static void Vectors()
	{
		Make("Vectorf", null, Vector3.zero).AddComponent<Vectorf>();
	}

	// An orbit camera turned by the mouse on its own.
	static void Orbit()
	{
		GameObject rig = Make("Camera_Rig", null, new Vector3(0, 1, 0));
		Make("Camera", rig.transform, new Vector3(0, 0, -5)).AddComponent<Camera>();
		OrbitCamera orbit = rig.AddComponent<OrbitCamera>();
		orbit.is_working_autonomously = true;
		orbit._Input_Type = OrbitCamera.Input_Type.mouse;
	}

	// R, F and B turn the cube.
	static void Rotate()
	{
		GameObject cube = Make("Cube", null, Vector3.zero);
		cube.AddComponent<MeshRenderer>();
		cube.AddComponent<Rotate_Tests>();
	}

	// A walker held on a planet of radius 5, its head turned by the mouse.
	static void Sphere()
	{
		GameObject planet = Make("Planet", null, Vector3.zero);
		planet.AddComponent<MeshRenderer>();
		GameObject walker = Make("Walker", null, new Vector3(0, 5, 0));
		walker.AddComponent<MeshRenderer>();
		Sphere_Walker sphere_walker = walker.AddComponent<Sphere_Walker>();
		sphere_walker.center = planet.transform;
		sphere_walker.distance_to_center = 5f;
		GameObject head = Make("Head", walker.transform, new Vector3(0, 1, 0));
		head.AddComponent<Camera>();
		head.AddComponent<Rotate_Around_Axis>();
	}

	// An interpolated body, the frame-rate display and forcer, slow motion and
	// restart.
	static void Tools()
	{
		GameObject body = Make("Body", null, Vector3.zero);
		GameObject shown = Make("Shown", null, Vector3.zero);
		shown.AddComponent<MeshRenderer>();
		body.AddComponent<Simple_Interpolation_Test>().interpolated_transform = shown.transform;
		GameObject fps = Make("FPS", null, Vector3.zero);
		GameObject fps_text = Make("FPS_Text", null, Vector3.zero);
		fps.AddComponent<FPS_Display>()._text = fps_text.AddComponent<Text>();
		fps.AddComponent<FPS_Forcer>().only_show_fps = false;
		Make("SloMo", null, Vector3.zero).AddComponent<SloMo>();
		Make("Restart", null, Vector3.zero).AddComponent<Restart_Level>();
	}
}
