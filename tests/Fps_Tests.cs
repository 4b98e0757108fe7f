/*
 * Each test builds a Host on the fps scene and drives it with command strings through Run (waits,
 * key presses and releases, mouse motion, set and call). It then reads positions, the controller's
 * state, the menu labels and the list of sounds the audio source has played. Controller and Label
 * look up scene objects by name through Host.Find. Every test makes its own Host, so each one
 * starts from the scene as loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The first-person player and its settings menu, through the fps scene.
/// </summary>
public class Fps_Tests
{
	static FPS_Controller Controller() { return Host.Find("Player").GetComponent<FPS_Controller>(); }

	static string Label(string name) { return Host.Find("Label_" + name).GetComponent<Text>().text; }

	[Fact]
	public void Player_Walks_Sprints_Jumps_And_Lands_With_Sounds()
	{
		var host = new Host("fps");
		Transform player = Host.Find("Player").transform;
		host.Run("wait 0.3", "press A", "wait 1", "release A");
		// Precision 0 rounds both values to whole units. One second of walking at the Move setting
		// of 10 takes the player about 10 units toward -x.
		Assert.Equal(-10f, player.position.x, 0);
		host.Run("press LeftShift", "press A", "wait 0.25", "release A", "release LeftShift");
		// A quarter second of sprinting covers another 10 units, so sprinting runs at about 40
		// units a second.
		Assert.Equal(-20f, player.position.x, 0);
		host.Run("wait 0.5", "press Space", "wait 0.1", "release Space");
		// Shortly after Space is pressed the controller is still climbing.
		Assert.Equal(FPS_Controller.controller_state.rising, Controller().current_controller_state);
		// Past the top of the jump.
		host.Run("wait 0.6");
		Assert.Equal(FPS_Controller.controller_state.falling, Controller().current_controller_state);
		Assert.True(player.position.y > 1f);
		host.Run("wait 1.4");
		Assert.Equal(FPS_Controller.controller_state.grounded, Controller().current_controller_state);
		// After landing, the player's height rounds to 0 at one decimal place.
		Assert.Equal(0f, player.position.y, 1);
		var played = Host.Find("Audio").GetComponent<AudioSource>().played;
		Assert.Contains("step", string.Join(" ", played));
		// The jump sound and then the land sound must be the last two entries, each carrying its @
		// value.
		Assert.Equal(new[] { "jump @ 1", "land @ 0.5" }, played.GetRange(played.Count - 2, 2));
	}

	[Fact]
	public void Settings_Menu_Opens_Closes_Tunes_Reloads_And_Quits()
	{
		var host = new Host("fps");
		host.Run("wait 0.1");
		Assert.Equal("10", Label("Move"));
		Assert.Equal("0.25", Label("Step_Height"));
		Assert.Equal("60", Label("FOV"));
		OrbitCamera orbit = Host.Find("Camera_Rig").GetComponent<OrbitCamera>();
		host.Run("press C", "wait 0.05", "release C");
		Assert.True(Host.Find("Menu_Panel").activeInHierarchy);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.True(orbit.is_frozen);
		host.Run("set Slider_Air_Control Slider.value 0.456", "set Slider_FOV Slider.value 75");
		Assert.Equal(0.456f, Controller().air_control);
		// The label shows the slider value rounded to two decimals, so 0.456 reads 0.46.
		Assert.Equal("0.46", Label("Air_Control"));
		Assert.Equal(75f, Host.Find("Camera").GetComponent<Camera>().fieldOfView);
		host.Run("press C", "wait 0.05", "release C");
		Assert.False(Host.Find("Menu_Panel").activeInHierarchy);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(orbit.is_frozen);
		host.Run("call Menu Change_Game_Settings.Reset_Game", "wait 0.05");
		Assert.Equal(0.5f, Controller().air_control);
		// Quitting makes Execute return false; its output goes to a StringWriter that the test
		// does not read.
		Assert.False(host.Execute("call Menu Change_Game_Settings.Quit_Game", new System.IO.StringWriter()));
	}

	[Fact]
	public void Player_Slides_Down_Ground_Steeper_Than_The_Slope_Limit()
	{
		var host = new Host("fps");
		Transform player = Host.Find("Player").transform;
		// The player is dropped from 5 units above the slope at x 15, so it is still in the air
		// 0.3 s later.
		host.Run("set Player Transform.position 15,5,0", "wait 0.3");
		Assert.Equal(FPS_Controller.controller_state.falling, Controller().current_controller_state);
		host.Run("wait 0.5");
		Assert.Equal(FPS_Controller.controller_state.sliding, Controller().current_controller_state);
		float x = player.position.x;
		host.Run("wait 0.5");
		// In half a second of sliding the player must move more than 0.5 units downhill.
		Assert.True(player.position.x < x - 0.5f, "slides toward -x");
		// With the limit above the slope's 40 degrees the same ground holds the player.
		host.Run("set Slider_Slope_Limit Slider.value 45", "wait 0.2");
		Assert.Equal(FPS_Controller.controller_state.grounded, Controller().current_controller_state);
	}

	[Fact]
	public void Crouch_Halves_The_Mover_And_Lowers_The_View()
	{
		var host = new Host("fps");
		Transform view = Host.Find("Camera_Animation").transform;
		// The view starts at the head, not one offset above it.
		host.Run("wait 0.0167");
		Assert.Equal(1.8f, view.position.y, 2);
		// Crouched with the head pitched up, the view still drops straight down.
		host.Run("wait 0.3", "press LeftControl", "wait 0.05", "release LeftControl", "mouse 0 -3", "wait 1", "mouse 0 0");
		Assert.True(Controller().is_chrouching);
		// The mover's height halves from the standing 2 that the end of the test checks for.
		Assert.Equal(1f, Host.Find("Player").GetComponent<Mover>().collider_height);
		Assert.Equal(0.75f, Host.Find("Player").GetComponent<CapsuleCollider>().height);
		Assert.Equal(1.3f, view.position.y, 1);
		Assert.Equal(0f, view.position.z, 2);
		Assert.Equal(FPS_Controller.controller_state.grounded, Controller().current_controller_state);
		// Sprinting stands the player up again.
		host.Run("press LeftShift", "wait 0.1");
		Assert.False(Controller().is_chrouching);
		Assert.Equal(2f, Host.Find("Player").GetComponent<Mover>().collider_height);
	}

	[Fact]
	public void Mover_Spring_Rests_At_Step_Height_And_Carries_Up_A_Lower_Step()
	{
		var host = new Host("fps");
		Transform player = Host.Find("Player").transform;
		host.Run("set Player Transform.position 0,0.3,0", "wait 1.5");
		// The capsule ends the step gap of 0.5 above the ground.
		Assert.Equal(0f, player.position.y, 2);
		Assert.Equal(0.5f, Host.Find("Player").GetComponent<Collider>().bounds.min.y, 2);
		host.Run("press W", "wait 0.8", "release W", "wait 0.5");
		// At 10 units a second, 0.8 s would cover 8 units; the range leaves room for speeding up
		// and stopping.
		Assert.InRange(player.position.z, 6.5f, 9.5f);
		// The player ends up standing on the lower step, 0.3 above the ground.
		Assert.Equal(0.3f, player.position.y, 2);
	}

	[Fact]
	public void Footsteps_Come_Once_A_Second_At_Walking_Speed_And_Faster_Sprinting()
	{
		var host = new Host("fps");
		var played = Host.Find("Audio").GetComponent<AudioSource>().played;
		host.Run("wait 0.5", "press W");
		int before = played.Count;
		host.Run("wait 3.05");
		// At walking speed one step sounds each second, so 3.05 s gives exactly three.
		Assert.Equal(3, played.Count - before);
		host.Run("press LeftShift");
		before = played.Count;
		host.Run("wait 1.5");
		// At 40 the ratio 4 blends to 2.5: a step every 0.4 s, after one for the time carried over.
		Assert.InRange(played.Count - before, 4, 5);
		host.Run("release W", "release LeftShift", "wait 0.5");
		before = played.Count;
		host.Run("wait 3");
		// Once the player has stopped and half a second has passed, no further footsteps play.
		Assert.Equal(before, played.Count);
	}

	[Fact]
	public void Mouse_Look_Clamps_Pitch_And_Zoom_Slows_It()
	{
		var host = new Host("fps");
		Transform rig = Host.Find("Camera_Rig").transform;
		host.Run("mouse 0 -3", "wait 1");
		// The mouse pitches the rig up until it reaches the clamp: 300 degrees is a pitch of -60.
		Assert.Equal(300f, rig.rotation.eulerAngles.x, 2);
		host.Run("mouse 0.1 0", "wait 0.5");
		float free = rig.rotation.eulerAngles.y;
		host.Run("mouse 0 0", "press Mouse1", "wait 4", "mouse 0.1 0");
		float start = rig.rotation.eulerAngles.y;
		host.Run("wait 0.5");
		float zoomed = rig.rotation.eulerAngles.y - start;
		// At the zoom field of view 20 the look runs at 20/90 of its speed.
		Assert.InRange(zoomed / free, 0.15f, 0.3f);
	}
}
