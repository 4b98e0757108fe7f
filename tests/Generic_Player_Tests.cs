/*
 * Each test builds a Host on the generic scene, drives it with command strings through Run and
 * then checks the player's motion, its Animator parameters, the camera and the foot IK goals. Run
 * returns printed text, so show Player lets a test read field values such as the movement speeds.
 * Controller and Model look up the player's controller and the model's Animator by name.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The generic player, the first/third-person switch and foot IK, through the
/// generic scene.
/// </summary>
public class Generic_Player_Tests
{
	static Generic_Controller Controller() { return Host.Find("Player").GetComponent<Generic_Controller>(); }

	static Animator Model() { return Host.Find("Model").GetComponent<Animator>(); }

	[Fact]
	public void Generic_Player_Walks_Sprints_Jumps_And_Shows_Its_Speed()
	{
		var host = new Host("generic");
		Transform player = Host.Find("Player").transform;
		host.Run("wait 0.3", "press W", "wait 1");
		Assert.Equal(10f, player.position.z, 1);
		Assert.Equal("5", Host.Find("Speed_Text").GetComponent<Text>().text);
		Assert.Equal(5f, (float)Model().parameters["current_speed"], 2);
		// Sprint adds sprint_acceleration a second up to sprint_speed.
		host.Run("press LeftShift", "wait 1");
		// Going from 5 to 7 in one second means sprint_acceleration is 2 a second.
		Assert.Equal(7f, Host.Find("Player").GetComponent<Rigidbody>().velocity.z, 1);
		host.Run("wait 2");
		// Two more seconds would take the speed to 11, so it stops at the sprint speed of 10.
		Assert.Equal("10", Host.Find("Speed_Text").GetComponent<Text>().text);
		host.Run("release LeftShift", "wait 2.6");
		Assert.Equal(5f, Host.Find("Player").GetComponent<Rigidbody>().velocity.z, 1);
		host.Run("release W", "wait 0.3", "press Space", "wait 0.1");
		Assert.Equal(Generic_Controller.State.jumping, Controller().state);
		// The Animator records a set trigger as the string "trigger".
		Assert.Equal("trigger", Model().parameters["jump"]);
		host.Run("release Space", "wait 0.2");
		Assert.Equal(false, Model().parameters["is_grounded"]);
		Assert.True(player.position.y > 0.5f);
		host.Run("wait 1");
		Assert.Equal(Generic_Controller.State.grounded, Controller().state);
	}

	[Fact]
	public void Generic_Player_Slides_On_Steep_Ground()
	{
		var host = new Host("generic");
		Transform player = Host.Find("Player").transform;
		host.Run("set Player Transform.position 15,4,0", "wait 0.6");
		Assert.Equal(Generic_Controller.State.sliding, Controller().state);
		float x = player.position.x;
		host.Run("wait 0.3");
		Assert.True(player.position.x < x - 0.3f, "slides toward -x");
		// Sliding off the lower edge of the raised slope, it keeps its speed in the air.
		host.Run("set Slope Transform.position 15,6,0", "set Player Transform.position 15,8,0", "wait 2");
		// The player only gets past x 9.9 if it keeps its sliding speed after it leaves the slope.
		Assert.True(player.position.x < 9.9f, "lands beyond the edge");
	}

	[Fact]
	public void Switch_Eases_The_Camera_Back_Shows_The_Body_And_Sets_Speeds()
	{
		var host = new Host("generic");
		Transform cam = Host.Find("Camera").transform;
		SkinnedMeshRenderer body = Host.Find("Model").GetComponent<SkinnedMeshRenderer>();
		host.Run("wait 0.3");
		Assert.False(body.enabled);
		// The smoother starts where the head is: the camera does not jump up.
		host.Run("press E", "wait 0.0167");
		Assert.Equal(1.6f, cam.position.y, 2);
		host.Run("wait 1", "release E");
		// Halfway through easing back, the camera lies between the head and the third-person
		// distance.
		Assert.InRange(cam.localPosition.z, -2f, -0.5f);
		Assert.True(body.enabled);
		host.Run("wait 1.1");
		// Once the easing has settled, the third-person camera sits 2.5 units behind the rig.
		Assert.Equal(-2.5f, cam.localPosition.z, 3);
		string shown = host.Run("show Player");
		// Third person uses a walk speed of 2 and a sprint speed of 6; the end of the test checks
		// that first person goes back to a walk speed of 5.
		Assert.Contains("_horizontal_movement.walk_speed = 2\n", shown);
		Assert.Contains("_horizontal_movement.sprint_speed = 6\n", shown);
		Assert.Contains("_camera_movement.rotate_camera_toward_movement = True", shown);
		host.Run("press D", "wait 1");
		Assert.True(Host.Find("Camera_Rig").transform.rotation.eulerAngles.y > 5f);
		host.Run("press Q", "wait 1", "release Q");
		Assert.True(body.enabled);
		host.Run("wait 1.1", "release D");
		Assert.Equal(0f, cam.localPosition.z, 3);
		// Back in first person the camera sits on the head, not where the smoothing lag left it.
		Assert.Equal(Host.Find("Player").transform.position.x, cam.position.x, 2);
		Assert.False(body.enabled);
		Assert.Contains("_horizontal_movement.walk_speed = 5\n", host.Run("show Player"));
	}

	[Fact]
	public void Feet_Goals_Sit_On_The_Ground_And_Weights_Ease_In_And_Out()
	{
		var host = new Host("generic");
		Animator animator = Model();
		host.Run("wait 0.3");
		// The right foot stands over the raised block 0.3 high.
		Assert.Equal(0.4f, animator.ik_positions[AvatarIKGoal.RightFoot].y, 3);
		// Each foot goal sits 0.1 above what it stands on, so the right foot over the 0.3 block is
		// at 0.4.
		Assert.Equal(0.1f, animator.ik_positions[AvatarIKGoal.LeftFoot].y, 3);
		Assert.Equal(1f, animator.ik_position_weights[AvatarIKGoal.LeftFoot], 3);
		host.Run("press Space", "wait 0.15");
		float fading = animator.ik_position_weights[AvatarIKGoal.LeftFoot];
		// During the jump the weight is still fading out, so it must lie strictly between full and
		// none.
		Assert.InRange(fading, 0.01f, 0.9f);
		host.Run("release Space", "wait 0.15");
		Assert.True(animator.ik_position_weights[AvatarIKGoal.LeftFoot] < fading);
		host.Run("wait 1.5");
		Assert.Equal(1f, animator.ik_position_weights[AvatarIKGoal.LeftFoot], 2);
		host.Run("set Model Foot_IK.ikActive false", "wait 0.05");
		// Turning foot IK off drops the position and rotation weights straight to zero.
		Assert.Equal(0f, animator.ik_position_weights[AvatarIKGoal.RightFoot]);
		Assert.Equal(0f, animator.ik_rotation_weights[AvatarIKGoal.LeftFoot]);
	}
}
