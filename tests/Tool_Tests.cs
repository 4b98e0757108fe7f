/*
 * Exercises small tools through the vectors, orbit, rotate, sphere and tools scenes, using the
 * host's call, set, mouse, press and wait commands. call results come back as text from
 * Scene_Run.Run, with vectors printed to two decimals. Other checks read transforms, the camera,
 * Time.timeScale, Application.targetFrameRate and UI text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The small tools, each through its scene.
/// </summary>
public class Tool_Tests
{
	[Fact]
	public void Vector_Helpers_Answer_Through_Call()
	{
		var host = new Host("vectors");
		// In Unity's left-handed frame, turning +x by +90 about +y gives -z, so reaching +z takes
		// -90; carriage returns are stripped before comparing.
		Assert.Equal("-90\n", host.Run("call Vectorf.Get_Signed_Angle 1,0,0 0,0,1 0,1,0").Replace("\r", ""));
		// (1,1,0) splits along (0,2,0) into (0,1,0) and the remainder (1,0,0); the two parts add
		// back to the input.
		Assert.Equal("(0.00, 1.00, 0.00)\n", host.Run("call Vectorf.Extract_Dot_Vector 1,1,0 0,2,0"));
		Assert.Equal("(1.00, 0.00, 0.00)\n", host.Run("call Vectorf.Remove_Dot_Vector 1,1,0 0,2,0"));
		// A unit line direction projects exactly; a longer one scales the distance with it.
		Assert.Equal("(3.00, 0.00, 0.00)\n", host.Run("call Vectorf.ProjectPointOntoLine 0,0,0 1,0,0 3,4,0"));
		// Worked: (3,4,0)·(2,0,0) = 6, and 6 × (2,0,0) = (12,0,0).
		Assert.Equal("(12.00, 0.00, 0.00)\n", host.Run("call Vectorf.ProjectPointOntoLine 0,0,0 2,0,0 3,4,0"));
	}

	[Fact]
	public void Orbit_Camera_Turns_Clamps_Inverts_And_Freezes()
	{
		var host = new Host("orbit");
		Transform rig = Host.Find("Camera_Rig").transform;
		host.Run("mouse 0 -5", "wait 1");
		// Pitch stops at xLimit_upper.
		Assert.Equal(300f, rig.rotation.eulerAngles.x, 2);
		host.Run("mouse 0.1 0", "wait 0.5");
		float yaw = rig.rotation.eulerAngles.y;
		// A horizontal mouse of 0.1 for 0.5 s must leave the yaw between 20 and 30 degrees.
		Assert.True(yaw > 20f && yaw < 30f, "yaw " + yaw);
		host.Run("set Camera_Rig OrbitCamera.invert_Y true", "wait 0.5");
		// With invert_Y on, the same horizontal input turns the yaw back down.
		Assert.True(rig.rotation.eulerAngles.y < yaw, "inverted yaw turns back");
		host.Run("set Camera_Rig OrbitCamera.is_frozen true");
		Quaternion frozen = rig.rotation;
		host.Run("mouse 3 3", "wait 0.5", "call Camera_Rig OrbitCamera.Set_FOV 30");
		// While frozen, the 3,3 mouse input leaves the rotation alone, but Set_FOV still sets the
		// camera's field of view.
		Assert.Equal(0f, Quaternion.Angle(frozen, rig.rotation), 3);
		Assert.Equal(30f, Host.Find("Camera").GetComponent<Camera>().fieldOfView);
	}

	[Fact]
	public void Rotation_Keys_Turn_The_Cube()
	{
		var host = new Host("rotate");
		Transform cube = Host.Find("Cube").transform;
		host.Run("press R", "wait 0.05", "release R");
		// R turns the cube half a turn about y: forward becomes -z and up stays +y.
		Assert.Equal(-1f, cube.forward.z, 3);
		Assert.Equal(1f, cube.up.y, 3);
		// B resets: setting up loses the heading too.
		host.Run("press B", "wait 0.05", "release B");
		Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, cube.rotation), 2);
		// F turns it upside down, so up becomes -y.
		host.Run("press F", "wait 0.05", "release F");
		Assert.Equal(-1f, cube.up.y, 3);
	}

	[Fact]
	public void Sphere_Walker_Stays_On_The_Sphere_Until_Space()
	{
		var host = new Host("sphere");
		Transform walker = Host.Find("Walker").transform;
		host.Run("press W", "mouse 1 0", "wait 1");
		// After a second of walking and turning, the walker is still 5 from the origin with its up
		// along the radius.
		Assert.Equal(5f, walker.position.magnitude, 3);
		Assert.Equal(1f, Vector3.Dot(walker.up, walker.position.normalized), 3);
		host.Run("mouse 0 -20", "wait 0.1");
		// Head pitch ends at 60 degrees local after a large upward mouse move.
		Assert.Equal(60f, Host.Find("Head").transform.localRotation.eulerAngles.x, 2);
		host.Run("press Space", "wait 0.5");
		// After Space the walker leaves the surface and is more than 0.5 off radius 5.
		Assert.True(System.Math.Abs(walker.position.magnitude - 5f) > 0.5f);
	}

	[Fact]
	public void Interpolated_Body_Shows_Between_Physics_Steps()
	{
		var host = new Host("tools");
		Transform body = Host.Find("Body").transform, shown = Host.Find("Shown").transform;
		host.Run("press D", "wait 0.5");
		// The body moves in 0.02 s steps of 0.2; the shown transform lags within one step.
		Assert.Equal(System.Math.Round(body.position.x * 5f), body.position.x * 5f, 3);
		float lag = body.position.x - shown.position.x;
		Assert.True(lag > 0f && lag < 0.2f, "lag " + lag);
		// Under D the body also faces +x, at a yaw of 90.
		Assert.Equal(90f, body.rotation.eulerAngles.y, 1);
	}

	[Fact]
	public void Frame_Rate_Shows_And_Follows_The_Target_Keys()
	{
		var host = new Host("tools");
		Text text = Host.Find("FPS_Text").GetComponent<Text>();
		host.Run("wait 1");
		Assert.Equal("60", text.text);
		// After O then G the target becomes 31, and 2 s later the UI text and the OnGUI labels
		// both show it.
		string shown = host.Run("press O", "wait 0.1", "release O", "press G", "wait 0.1", "release G", "wait 2", "show FPS");
		Assert.Equal(31, Application.targetFrameRate);
		Assert.Equal("31", text.text);
		Assert.Contains("OnGUI drew [\"Current Target FPS: \", \"31\", \"Current FPS: \", \"31\"]", shown);
		// U brings the shown rate back to 60.
		host.Run("press U", "wait 0.1", "release U", "wait 2");
		Assert.Equal("60", text.text);
	}

	[Fact]
	public void Slow_Motion_Toggles_Time_Scale()
	{
		var host = new Host("tools");
		Transform body = Host.Find("Body").transform;
		host.Run("press C", "wait 0.1", "release C");
		// C sets the time scale to 0.4, so holding W for a wait of 1 moves the body about 4 in z;
		// a second C restores 1.
		Assert.Equal(0.4f, Time.timeScale);
		host.Run("press W", "wait 1", "release W");
		Assert.Equal(4f, body.position.z, 0);
		host.Run("press C", "wait 0.1", "release C");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Restart_Puts_Objects_Back()
	{
		var host = new Host("tools");
		host.Run("press W", "wait 0.5", "release W");
		GameObject before = Host.Find("Body");
		Assert.True(before.transform.position.z > 4f);
		host.Run("press R", "wait 0.02", "release R", "wait 0.02");
		// After restart the old Body compares false as destroyed, and a new Body stands at the
		// origin.
		Assert.False(before);
		Assert.Equal(Vector3.zero, Host.Find("Body").transform.position);
	}
}
