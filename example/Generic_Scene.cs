using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The generic player with its first/third-person switch and foot IK.
/// </summary>
public static partial class Scenes
{
	static void Generic()
	{
		// The raised block lies under the right foot of the player.
		Mover_Level("Raised", new Vector3(1.55f, 0.15f, 5), new Vector3(2.9f, 0.3f, 2));
		GameObject player = Mover_Player(new Vector3(0, 0, 5));
		Generic_Controller controller = player.AddComponent<Generic_Controller>();
		controller.speed_display = Make("Speed_Text", null, Vector3.zero).AddComponent<Text>();

		GameObject smooth = Make("Camera_Smooth", player.transform, new Vector3(0, 1.6f, 0));
		Smooth_Transform smoother = smooth.AddComponent<Smooth_Transform>();
		// The camera sits under the rig, which sits under Camera_Smooth, so whatever moves or
		// turns either parent carries the camera with it.
		GameObject rig = Make("Camera_Rig", smooth.transform, Vector3.zero);
		OrbitCamera orbit = rig.AddComponent<OrbitCamera>();
		orbit.is_working_autonomously = true;
		orbit._Input_Type = OrbitCamera.Input_Type.mouse;
		GameObject camera = Make("Camera", rig.transform, Vector3.zero);
		camera.AddComponent<Camera>();

		GameObject model = Make("Model", player.transform, Vector3.zero);
		model.AddComponent<Animator>();
		SkinnedMeshRenderer mesh = model.AddComponent<SkinnedMeshRenderer>();
		Foot_IK feet = model.AddComponent<Foot_IK>();
		feet.ikActive = true;
		// The foot targets sit 0.2 either side of the model and 0.05 up; the right one is on the
		// raised block's side, at positive x.
		feet.foot_right = Make("Foot_Right", model.transform, new Vector3(0.2f, 0.05f, 0)).transform;
		feet.foot_left = Make("Foot_Left", model.transform, new Vector3(-0.2f, 0.05f, 0)).transform;

		First_Third_Person_Switcher switcher = player.AddComponent<First_Third_Person_Switcher>();
		switcher.cam = camera.transform;
		switcher.controller = controller;
		switcher.mesh = mesh;
		switcher.smoother = smoother;
	}
}
