// Stand-in for the Unity engine: objects, components, transforms and the attributes the scripts
// carry, written from how the scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool is_destroyed;

		public static implicit operator bool(Object o) { return !Is_Null(o); }

		static bool Is_Null(Object o) { return (object)o == null || o.is_destroyed; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if (Is_Null(a) || Is_Null(b)) return Is_Null(a) && Is_Null(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Copy_Hierarchy(source, null, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) Copy_Fields(c, (Component)pair.Value, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var pair in map)
				if (pair.Value is GameObject g) Player_Loop.Wake(g);
			return (T)map[original];
		}

		static GameObject Copy_Hierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name + (parent == null ? "(Clone)" : ""));
			copy.layer = source.layer;
			copy.active_self = source.active_self;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.local_position = source.transform.local_position;
			copy.transform.local_rotation = source.transform.local_rotation;
			if (parent != null) copy.transform.Set_Parent(parent);
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = copy.Add(c.GetType());
			foreach (Transform child in source.transform.children)
				Copy_Hierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		// Copies what Unity would serialize: every field of the stand-in's own components, and the
		// public and [SerializeField] fields of scripts; references inside the copied hierarchy
		// point at their copies.
		static void Copy_Fields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || Is_Serialized(f)) f.SetValue(to, Copy_Value(f.GetValue(from), map));
			if (from is Behaviour b) ((Behaviour)to).enabled_field = b.enabled_field;
		}

		static object Copy_Value(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is Material m) return new Material { color = m.color };
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy_Value(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Copy_Value(item, map));
				return copy;
			}
			if (v != null && v.GetType().IsClass && v.GetType().IsDefined(typeof(SerializableAttribute), false) && !(v is string))
			{
				object copy = Activator.CreateInstance(v.GetType(), true);
				foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, Copy_Value(f.GetValue(v), map));
				return copy;
			}
			return v;
		}

		internal static bool Is_Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
				&& !f.IsDefined(typeof(NonSerializedAttribute));
		}

		public static void Destroy(Object o) { Player_Loop.to_destroy.Add(o); }

		public static void DestroyObject(Object o) { Destroy(o); }

		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This returns the bare name, or null when no name was set. Unity's ToString adds the type
		/// in parentheses, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		public int layer;
		internal bool active_self = true;
		internal bool is_prefab;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			is_prefab = Player_Loop.making_prefab;
			if (!is_prefab) Player_Loop.objects.Add(this);
			transform = (Transform)Add(typeof(Transform));
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active_self) return false;
				return !is_prefab && !is_destroyed;
			}
		}

		/// <summary>
		/// Deactivating only clears the flag and calls nothing, whereas Unity sends OnDisable to
		/// the object's enabled scripts.
		/// </summary>
		public void SetActive(bool value)
		{
			active_self = value;
			if (value) Player_Loop.Wake(this);
		}

		/// <summary>
		/// RequireComponent attributes are ignored here, so no required components are added. Unity
		/// adds any missing ones along with the new component.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			var c = (T)Add(typeof(T));
			if (!Player_Loop.loading) Player_Loop.Wake(this);
			return c;
		}

		internal Component Add(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.name = name;
			// As Unity's deserializer does, serialized fields are never left null.
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.GetValue(c) == null && Is_Serialized(f) && c is MonoBehaviour)
					{
						if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						else if (f.FieldType == typeof(string)) f.SetValue(c, "");
						else if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false)) f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
					}
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.is_destroyed) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.is_destroyed) found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy && !is_prefab) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children)
			{
				if (!child.gameObject.active_self) continue;
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_field = true;

		/// <summary>
		/// The setter only stores the flag. In Unity, changing enabled on an active script also
		/// calls its OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get { return enabled_field; } set { enabled_field = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// This writes to standard output, while Unity's print goes through Debug.Log to the
		/// console.
		/// </summary>
		public static void print(object message) { Console.WriteLine(message); }

		/// <summary>
		/// There is no check that the object is active. Unity refuses to start a coroutine on an
		/// inactive GameObject and logs an error, while this runs it anyway.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = this };
			coroutines.Add(c);
			// Runs at once up to its first yield, as in Unity.
			Player_Loop.Step(c);
			return c;
		}

		public void StopAllCoroutines() { coroutines.Clear(); }
	}

	public class Transform : Component
	{
		internal Vector3 local_position = Vector3.zero;
		internal Quaternion local_rotation = Quaternion.identity;
		Transform parent_transform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return local_position; } set { local_position = value; } }
		public Quaternion localRotation { get { return local_rotation; } set { local_rotation = value; } }

		public Vector3 position
		{
			get { return parent_transform == null ? local_position : parent_transform.TransformPoint(local_position); }
			set { local_position = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_transform == null ? local_rotation : parent_transform.rotation * local_rotation; }
			set { local_rotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
		}

		// Setting the parent keeps the world pose, as Unity's parent property does.
		public Transform parent
		{
			get { return parent_transform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				Set_Parent(value);
				position = p;
				rotation = r;
			}
		}

		internal void Set_Parent(Transform p)
		{
			if (parent_transform != null) parent_transform.children.Remove(this);
			parent_transform = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return parent_transform == null ? this : parent_transform.root; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			// Turns world up onto the value from no rotation, so the heading is lost.
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Transforms keep no scale, so this maps points by position and rotation alone. Unity's
		/// TransformPoint and InverseTransformPoint also apply scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }

		public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
	}

	public abstract class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object waiting_for;
		internal float resume_time;
		internal int frame, fixed_step;
	}

	// Any declaration may carry it; only fields are serialized.
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
