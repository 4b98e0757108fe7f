using UnityEngine;
using Xunit;

/// <summary>
/// The physics tools: triggers, sensors, the car, gravity zones, the platform and the spawner, each
/// through its scene.
/// </summary>
public class Physics_Job_Tests
{
	static Color Colour(string name) { return Host.Find(name).GetComponent<MeshRenderer>().material.color; }

	[Fact]
	public void Detection_Trigger_Counts_What_Is_Inside_But_Not_The_Ignored()
	{
		var host = new Host("detection");
		Detection_Trigger trigger = Host.Find("Trigger").GetComponent<Detection_Trigger>();
		host.Run("set Ball Rigidbody.velocity 2,0,0", "wait 1.5");
		Assert.Equal(1, trigger.Get_Number_Of_Colliders_In_Range());
		Assert.Equal(Color.green, Colour("Trigger"));
		host.Run("wait 1", "set Ignored Rigidbody.velocity 0,0,-2", "wait 1.5");
		Assert.Equal(0f, Host.Find("Ignored").transform.position.z, 1);
		Assert.False(trigger.Is_Colliding());
		Assert.Equal(Color.red, Colour("Trigger"));
	}

	[Fact]
	public void Sensor_Probes_Show_Distance_Over_Ground_And_Green_Over_Nothing()
	{
		var host = new Host("sensor");
		host.Run("wait 0.1");
		Assert.Equal(Color.green, Colour("Probe_Ray"));
		// The sphere reaches the block's edge a radius before the ray does.
		host.Run("press D", "wait 0.56", "release D", "wait 0.05");
		Assert.Equal(Color.green, Colour("Probe_Ray"));
		Assert.Equal(Color.yellow, Colour("Probe_Sphere"));
		host.Run("press D", "wait 0.5", "release D", "press S", "wait 0.1", "release S", "wait 0.05");
		Assert.Equal(Color.yellow, Colour("Probe_Ray"));
		Assert.Equal(1.5f, float.Parse(Host.Find("Probe_Ray").GetComponent<TextMesh>().text), 1);
		Assert.Equal(1.5f, float.Parse(Host.Find("Probe_Sphere").GetComponent<TextMesh>().text), 1);
	}

	[Fact]
	public void Hover_Car_Floats_Drives_Steers_And_Flips()
	{
		var host = new Host("car");
		Transform car = Host.Find("Car").transform;
		host.Run("wait 2");
		Assert.InRange(car.position.y, 0.6f, 0.8f);
		host.Run("press W", "wait 1", "release W");
		Assert.True(car.position.z > 0.5f);
		host.Run("press D", "wait 0.5", "release D");
		Assert.True(car.rotation.eulerAngles.y > 10f);
		host.Run("set Car Transform.position 0,30,0", "set Car Rigidbody.angularVelocity 0,0,0", "press W", "press A", "wait 0.5");
		Assert.Equal(0f, Host.Find("Car").GetComponent<Rigidbody>().angularVelocity.magnitude, 3);
		// The press falls on a frame that runs no physics step.
		host.Run("release W", "release A", "wait 4", "wait 0.0333", "press Space", "wait 0.0167", "release Space", "wait 3");
		Assert.Equal(-1f, car.up.y, 1);
	}

	[Fact]
	public void Gravity_Tube_Turns_Up_To_The_Axis_And_Back_Upright_On_Leaving()
	{
		var host = new Host("gravity");
		Transform body = Host.Find("Tube_Body").transform;
		body.rotation = Quaternion.Euler(0, 30, 0);
		host.Run("set Tube_Body Rigidbody.velocity 0,0,2", "wait 3");
		Assert.Equal(1f, body.up.x, 3);
		host.Run("wait 4");
		Assert.Equal(1f, body.up.y, 3);
		Assert.Equal(30f, body.rotation.eulerAngles.y, 1);
		// A body destroyed inside does not stop the tube turning the next one, which leaves
		// upside down and without a camera, and is still turned upright.
		Transform next = Host.Find("Flipper").transform;
		Object.Destroy(Host.Find("Flipper_Camera"));
		host.Run("set Tube_Body Transform.position -1,5,0", "set Tube_Body Rigidbody.velocity 0,0,0", "set Flipper Transform.position 0,6,-8", "set Flipper Rigidbody.velocity 0,0,2", "wait 0.05");
		Object.Destroy(Host.Find("Tube_Body"));
		host.Run("wait 3");
		Assert.Equal(-1f, next.up.y, 3);
		host.Run("wait 4");
		Assert.Equal(1f, next.up.y, 3);
	}

	[Fact]
	public void Flip_Zone_Turns_The_Body_Over_Rotate_Duration()
	{
		var host = new Host("gravity");
		Transform body = Host.Find("Flipper").transform;
		host.Run("set Flipper Rigidbody.velocity 0,0,2", "wait 2.5");
		float half_way = body.up.y;
		Assert.InRange(half_way, -0.9f, 0.9f);
		host.Run("wait 1");
		Assert.Equal(-1f, body.up.y, 3);
	}

	[Fact]
	public void Platform_Loops_Waits_Carries_Its_Rider_And_Reverses()
	{
		var host = new Host("platform");
		Transform platform = Host.Find("Platform").transform, rider = Host.Find("Rider").transform;
		host.Run("wait 0.9");
		Assert.Equal(Vector3.zero, platform.position);
		host.Run("wait 2");
		Assert.InRange(platform.position.x, 3f, 4f);
		Assert.Equal(platform.position.x, rider.position.x, 1);
		host.Run("wait 1.8");
		Assert.Equal(new Vector3(6.5f, 0, 0), platform.position);
		host.Run("set Platform Moving_Rigidbody.is_reversed true", "wait 5.5");
		// Reversed after reaching the third waypoint, it heads back to the second.
		Assert.Equal(6.5f, platform.position.x, 3);
		Assert.InRange(platform.position.z, 1f, 6f);
		Assert.Equal(platform.position.z, rider.position.z, 1);
		// A rider that does not set its own velocity is carried too, not sped up every step.
		host.Run("set Rider Basic_FPS_Controller.enabled false", "wait 1");
		Assert.Equal(platform.position.z, rider.position.z, 1);
		// A waypoint a whole number of steps away is reached too, and the loop goes on.
		host.Run("set Waypoint_0 Transform.position 0.5,0,0", "wait 9");
		Assert.True(platform.position.z > 0.5f, "left the waypoint " + platform.position);
	}

	[Fact]
	public void Spawner_Copies_Destroy_Themselves_And_The_Catcher_Resets_The_Faller()
	{
		var host = new Host("spawner");
		host.Run("press Q", "wait 0.05", "release Q");
		Vector3 offset = Host.Find("Spark(Clone)").transform.position - Host.Find("Spawner").transform.position;
		Assert.Equal(2f, offset.magnitude, 3);
		Assert.Equal(3, Player_Loop.objects.FindAll(g => g.name == "Spark(Clone)").Count);
		host.Run("wait 1.1");
		Assert.Empty(Player_Loop.objects.FindAll(g => g.name == "Spark(Clone)"));
		Transform faller = Host.Find("Faller").transform;
		float last = faller.position.y;
		while (faller.position.y <= last)
		{
			last = faller.position.y;
			host.Run("wait 0.0167");
		}
		// Put back on the frame it passed y_limit.
		Assert.InRange(last, -10f, -9.5f);
		Assert.Equal(5f, faller.position.y);
	}
}
