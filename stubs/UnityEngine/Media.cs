// Stand-in for the Unity engine: cameras, renderers, text, animator, sound, immediate-mode GUI and
// the UI controls. Nothing is drawn or played; each keeps the values it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>
		/// Unity's material getter gives each renderer its own copy of the shared material on first
		/// read. Here it is a plain field, so renderers assigned the same Material object share it.
		/// </summary>
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
	}

	public enum AvatarIKGoal { LeftFoot, RightFoot }

	public class Animator : Behaviour
	{
		public Dictionary<string, object> parameters = new Dictionary<string, object>();
		public Dictionary<AvatarIKGoal, Vector3> ik_positions = new Dictionary<AvatarIKGoal, Vector3>();
		public Dictionary<AvatarIKGoal, float> ik_position_weights = new Dictionary<AvatarIKGoal, float>();
		public Dictionary<AvatarIKGoal, float> ik_rotation_weights = new Dictionary<AvatarIKGoal, float>();
		public float look_at_weight;
		public Vector3 look_at_position;

		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = "trigger"; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { ik_positions[goal] = position; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { ik_position_weights[goal] = weight; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { ik_rotation_weights[goal] = weight; }
		public void SetLookAtWeight(float weight) { look_at_weight = weight; }
		public void SetLookAtPosition(Vector3 position) { look_at_position = position; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		// Each sound played: the clip's name and its volume.
		public List<string> played = new List<string>();

		public void PlayOneShot(AudioClip clip, float volume = 1f)
		{
			played.Add(clip.name + " @ " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public static class GUILayout
	{
		internal static MonoBehaviour owner;
		// The boxes each behaviour's OnGUI drew this frame.
		public static readonly Dictionary<MonoBehaviour, List<string>> drawn = new Dictionary<MonoBehaviour, List<string>>();

		public static void BeginArea(Rect area) { }
		public static void EndArea() { }
		public static void BeginVertical(string style) { }
		public static void EndVertical() { }

		public static void Box(string text)
		{
			if (!drawn.TryGetValue(owner, out List<string> boxes)) drawn[owner] = boxes = new List<string>();
			boxes.Add(text);
		}
	}

	public class RectTransform : Component { }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		public class SliderEvent
		{
			readonly List<Action<float>> listeners = new List<Action<float>>();

			public void AddListener(Action<float> call) { listeners.Add(call); }

			public void Invoke(float value)
			{
				foreach (Action<float> call in listeners) call(value);
			}
		}

		public SliderEvent onValueChanged = new SliderEvent();
		float current;

		// A new value fires onValueChanged, as moving the handle does.
		public float value
		{
			get { return current; }
			set
			{
				// Unity's Slider keeps the value between minValue and maxValue (0 to 1 by
				// default), but this stores any number unclamped.
				if (current == value) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
