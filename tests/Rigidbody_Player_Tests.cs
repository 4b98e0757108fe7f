/*
 * Drives the rigidbody_fps, souls and third_person scenes with key presses, mouse input and waits,
 * then reads positions, velocities, controller states and animator parameters. Each test builds
 * its own Host, moves players with set commands between checks, and measures jump peaks with
 * Highest. Many checks put a wait before the first key so the players have settled on the ground.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Players on RigidbodyMover or Sphere_Caster, through their scenes.
/// </summary>
public class Rigidbody_Player_Tests
{
	// The highest the object gets over that many seconds.
	static float Highest(Host host, string name, float seconds)
	{
		// The start height counts as well, so a body that only falls returns where it began.
		Transform t = Host.Find(name).transform;
		float highest = t.position.y;
		// Samples come every 0.05 s, so a peak falling between two samples reads a little low;
		// 0.01 seconds still gives one sample.
		for (float passed = 0f; passed < seconds; passed += 0.05f)
		{
			host.Run("wait 0.05");
			highest = Mathf.Max(highest, t.position.y);
		}
		return highest;
	}

	[Fact]
	public void Basic_Player_Walks_And_Jumps_Higher_The_Longer_Space_Is_Held()
	{
		var host = new Host("rigidbody_fps");
		Basic_FPS_Controller player = Host.Find("Player").GetComponent<Basic_FPS_Controller>();
		// 0.5 s of W ending near z 5 means an average of about 10 per second; precision 0 compares
		// whole numbers.
		host.Run("wait 0.3", "press W", "wait 0.5", "release W");
		Assert.Equal(5f, player.transform.position.z, 0);
		Assert.Equal(Basic_FPS_Controller.State.grounded, player.state);
		// A 0.05 s tap gives the baseline peak, and the 2 s hold must then top it by more than
		// 1.5.
		host.Run("wait 0.3", "press Space", "wait 0.05", "release Space");
		float tapped = Highest(host, "Player", 1.5f);
		host.Run("press Space");
		float held = Highest(host, "Player", 2f);
		// Space is released and pressed again at once, so this third jump is held for the whole 2
		// s measured.
		host.Run("release Space", "press Space");
		// Held past jumpDuration the jump is no higher.
		Assert.InRange(Highest(host, "Player", 2f), held - 0.3f, held + 0.3f);
		Assert.True(held > tapped + 1.5f, tapped + " " + held);
		// The 1.5 s wait lets the player land before its state is checked.
		host.Run("release Space", "wait 1.5");
		Assert.Equal(Basic_FPS_Controller.State.grounded, player.state);
	}

	[Fact]
	public void Ceiling_Stops_The_Rise_And_Slopes_Count_As_Sides()
	{
		var host = new Host("rigidbody_fps");
		// Space stays held for the whole second, so only the ceiling limits the peak.
		host.Run("set Player Transform.position -5,1,-5", "wait 0.3", "press Space");
		// The ceiling's underside is 2.65 high, the capsule's top 1 above its centre.
		Assert.InRange(Highest(host, "Player", 1f), 1.6f, 1.7f);
		// At 5,3,-4 the capsule rests against the slope, and after 0.2 s the mover reports side
		// contact but not ground.
		host.Run("release Space", "set Player Transform.position 5,3,-4", "wait 0.2");
		RigidbodyMover mover = Host.Find("Player").GetComponent<RigidbodyMover>();
		Assert.True(mover.IsTouchingSides());
		Assert.False(mover.IsGrounded());
		// Pushed into the slope's foot the player is turned along it, never through the ground below.
		host.Run("set Player Rigidbody.position 0,1,-5", "wait 0.3", "press D", "wait 2.5");
		Assert.True(mover.transform.position.y > 0.99f, "at " + mover.transform.position);
		host.Run("release D", "wait 2");
		// Once D is released the player settles at y 1 and is grounded again.
		Assert.Equal(1f, mover.transform.position.y, 2);
		Assert.Equal(Basic_FPS_Controller.State.grounded, Host.Find("Player").GetComponent<Basic_FPS_Controller>().state);
	}

	[Fact]
	public void Walking_Off_An_Edge_Carries_The_Speed_On()
	{
		var host = new Host("rigidbody_fps");
		Transform player = Host.Find("Player").transform;
		// Starting at z 9, the 0.2 s of W carries the player past the edge before the speed is
		// measured.
		host.Run("set Player Transform.position 0,1,9", "wait 0.3", "press W", "wait 0.2", "release W");
		float z = player.position.z;
		host.Run("wait 0.3");
		// Without the cliffPush of 10 only the air control of 3 would move it on.
		Assert.True(player.position.z - z > 2f, "moved " + (player.position.z - z));
		Assert.Equal(Basic_FPS_Controller.State.falling, Host.Find("Player").GetComponent<Basic_FPS_Controller>().state);
	}

	[Fact]
	public void Souls_Player_Turns_The_Camera_Eases_Into_Sprint_And_Jumps_Only_With_Feet_On_Ground()
	{
		var host = new Host("souls");
		Controller_DarkSouls player = Host.Find("Player").GetComponent<Controller_DarkSouls>();
		// Holding D for 0.5 s must turn the camera rig's yaw past 10 degrees.
		host.Run("wait 0.3", "press D", "wait 0.5");
		Assert.True(Host.Find("Camera_Rig").transform.rotation.eulerAngles.y > 10f);
		host.Run("press LeftShift", "wait 0.3");
		// 0.3 s into the sprint the speed is still between 11 and 11.6; after 4 s it has eased to
		// near 13.
		Assert.InRange(player.currentMovementSpeed, 11f, 11.6f);
		host.Run("release D", "release LeftShift", "set Player Transform.position 0,1,0", "wait 2", "press LeftShift", "wait 4");
		Assert.InRange(player.currentMovementSpeed, 12.9f, 13f);
		// With Feet raised to local y -0.5 the jump press does nothing and the body stays at y 1;
		// at -1 it jumps and is falling above y 2 after 0.45 s.
		host.Run("release LeftShift", "set Feet Transform.localPosition 0,-0.5,0", "wait 0.3", "press Space", "wait 0.3");
		Assert.Equal(1f, player.transform.position.y, 2);
		host.Run("release Space", "set Feet Transform.localPosition 0,-1,0", "wait 0.3", "press Space", "wait 0.45");
		Assert.Equal(Controller_DarkSouls.State.falling, player.state);
		Assert.True(player.transform.position.y > 2f);
	}

	[Fact]
	public void Character_Animation_Follows_The_Movement()
	{
		var host = new Host("souls");
		Animator animator = Host.Find("Model").GetComponent<Animator>();
		host.Run("wait 0.3", "press W", "wait 1");
		// Animator parameters are read by name; walking with W gives current_speed 10 and
		// is_grounded true.
		Assert.Equal(10f, (float)animator.parameters["current_speed"], 1);
		Assert.Equal(true, animator.parameters["is_grounded"]);
		// The model's colour shows the ground state: green on the ground, red in the air.
		Assert.Equal(Color.green, Host.Find("Model").GetComponent<SkinnedMeshRenderer>().material.color);
		Assert.Equal(0f, Host.Find("Model").transform.forward.x, 2);
		host.Run("release W", "press A", "wait 0.5");
		// Pressing A turns the model away from +z toward -x, so its forward x becomes negative.
		Assert.True(Host.Find("Model").transform.forward.x < -0.05f, "turns toward -x");
		host.Run("release A", "press Space", "wait 0.15");
		Assert.Equal(false, animator.parameters["is_grounded"]);
		// 0.15 s after the jump the vertical speed is still about 10, compared to whole numbers.
		Assert.Equal(10f, (float)animator.parameters["current_vertical_speed"], 0);
		Assert.Equal(Color.red, Host.Find("Model").GetComponent<SkinnedMeshRenderer>().material.color);
	}

	[Fact]
	public void Third_Person_Players_Walk_Sprint_Jump_And_Rest_At_Their_Height()
	{
		var host = new Host("third_person");
		Transform player = Host.Find("Player").transform, caster = Host.Find("Caster").transform;
		host.Run("wait 0.5");
		// Sphere_Caster holds the body 1 above the ground: its capsule ends the step gap of 0.5 up.
		Assert.Equal(1f, caster.position.y, 2);
		host.Run("press W", "wait 0.5", "release W");
		// After 0.5 s of W the Player ends at z 3 and the Caster at z 8, each from its own start.
		Assert.Equal(3f, player.position.z, 1);
		Assert.Equal(8f, caster.position.z, 1);
		// Both are moved to fresh spots before sprinting with A, and the Caster's speed after 0.5
		// s must lie between 6.5 and 9.
		host.Run("set Player Transform.position 0,1,-8", "set Caster Transform.position 5,1,0", "press LeftShift", "press A", "wait 0.5");
		float eased = Host.Find("Caster").GetComponent<Rigidbody>().velocity.magnitude;
		Assert.InRange(eased, 6.5f, 9f);
		host.Run("release A", "release LeftShift", "wait 0.5", "press Space");
		Assert.True(Highest(host, "Player", 1f) > 3f);
		// This check runs after the Player's full second and samples the Caster only once more,
		// 0.05 s later.
		Assert.True(Highest(host, "Caster", 0.01f) < 5f);
	}

	[Fact]
	public void Third_Person_Players_Slide_Off_Steep_Ground_And_Fall_Off_Edges_With_Their_Speed()
	{
		var host = new Host("third_person");
		Transform player = Host.Find("Player").transform, caster = Host.Find("Caster").transform;
		host.Run("set Player Transform.position 5,4,-5", "set Caster Transform.position 5.5,4.5,-3", "wait 0.5");
		// The feet touch the slope: pushed downhill at slide_speed 10 less air friction 2, not falling at gravity 30.
		Assert.InRange(Host.Find("Player").GetComponent<Rigidbody>().velocity.magnitude, 4f, 7f);
		host.Run("wait 1");
		// Within a second both have slid downhill below x 3.5.
		Assert.True(player.position.x < 3.5f && caster.position.x < 3.5f, player.position + " " + caster.position);
		host.Run("set Player Transform.position 0,1,8", "set Caster Transform.position 3,1,8", "wait 0.3", "press W", "wait 0.6");
		// Off the edge: air control 1.8 and a cliffPush of 0.8 x 6, eased by air friction.
		Assert.InRange(Host.Find("Player").GetComponent<Rigidbody>().velocity.z, 5.5f, 6.6f);
		host.Run("release W");
		float z = player.position.z, caster_z = caster.position.z;
		host.Run("wait 0.3");
		// Without input only the cliffPush moves them on.
		Assert.True(player.position.z - z > 0.2f && caster.position.z - caster_z > 0.2f, player.position + " " + caster.position);
		// The Caster's own controller must report falling once off the edge.
		Assert.Equal(Generic_Third_Person_Controller.State.falling, Host.Find("Caster").GetComponent<Generic_Third_Person_Controller>().state);
	}
}
