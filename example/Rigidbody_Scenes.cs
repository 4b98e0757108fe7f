using UnityEngine;

/// <summary>
/// Players that move a Rigidbody through RigidbodyMover or Sphere_Caster.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Ground ending at x and z of plus and minus 10 over a lower floor, a low ceiling over
	/// (-5, -5) and a 50 degree slope at (5, -5) falling toward -x.
	/// </summary>
	static void Level()
	{
		Block("Ground", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20), Vector3.zero);
		Block("Lower_Ground", new Vector3(0, -10.5f, 0), new Vector3(200, 1, 200), Vector3.zero);
		Block("Ceiling", new Vector3(-5, 2.9f, -5), new Vector3(3, 0.5f, 3), Vector3.zero);
		Block("Slope", new Vector3(5, 1.5f, -5), new Vector3(4, 1, 6), new Vector3(0, 0, 50));
	}

	/// <summary>
	/// The body of a player 2 high: Rigidbody and CapsuleCollider, its camera rig turned by the
	/// mouse, and where wanted a feet trigger reaching 0.3 below it, so that it still touches a
	/// 50 degree slope the capsule rests on, and narrow enough to leave the ground when the capsule does.
	/// </summary>
	static GameObject Player_Body(string name, Vector3 position, bool feet)
	{
		string prefix = name == "Player" ? "" : name + "_";
		GameObject player = Make(name, null, position);
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		GameObject rig = Make(prefix + "Camera_Rig", player.transform, new Vector3(0, 0.8f, 0));
		Make(prefix + "Camera", rig.transform, new Vector3(0, 0, -4)).AddComponent<Camera>();
		OrbitCamera orbit = rig.AddComponent<OrbitCamera>();
		orbit.is_working_autonomously = true;
		orbit._Input_Type = OrbitCamera.Input_Type.mouse;
		if (!feet) return player;
		GameObject foot = Make(prefix + "Feet", player.transform, new Vector3(0, -1, 0));
		foot.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.6f, 0.1f);
		foot.AddComponent<MeshRenderer>();
		foot.AddComponent<Detection_Trigger>();
		return player;
	}

	// The basic first-person player on RigidbodyMover.
	static void Rigidbody_Fps()
	{
		Level();
		GameObject player = Player_Body("Player", new Vector3(0, 1, 0), false);
		player.AddComponent<RigidbodyMover>();
		player.AddComponent<Basic_FPS_Controller>();
	}

	// The souls-like player with an animated model.
	static void Souls()
	{
		Level();
		GameObject player = Player_Body("Player", new Vector3(0, 1, 0), true);
		player.AddComponent<RigidbodyMover>();
		player.AddComponent<Controller_DarkSouls>();
		GameObject model = Make("Model", player.transform, new Vector3(0, -1, 0));
		model.AddComponent<Animator>();
		model.AddComponent<SkinnedMeshRenderer>();
		model.AddComponent<AnimationControl_Character>().reference_transform = player.transform;
	}

	// The generic third-person player on RigidbodyMover with feet, and on Sphere_Caster.
	static void Third_Person()
	{
		Level();
		GameObject player = Player_Body("Player", new Vector3(0, 1, 0), true);
		player.AddComponent<RigidbodyMover>();
		Third_Person_Speeds(player.AddComponent<Generic_Third_Person_Controller>());

		GameObject caster = Player_Body("Caster", new Vector3(0, 1, 5), false);
		Rigidbody body = caster.GetComponent<Rigidbody>();
		body.useGravity = false;
		body.freezeRotation = true;
		Sphere_Caster sphere_caster = caster.AddComponent<Sphere_Caster>();
		sphere_caster.layer_mask = 1;
		Third_Person_Speeds(caster.AddComponent<Generic_Third_Person_Controller>());
	}

	static void Third_Person_Speeds(Generic_Third_Person_Controller controller)
	{
		Host.Assign(controller, "_horizontal_movement.walk_speed", "6");
		Host.Assign(controller, "_horizontal_movement.sprint_speed", "10");
	}
}
