using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does Unity's part for the scripts: loads a scene built in code, runs the player loop and takes
/// keys, mouse, Inspector edits and button calls as commands, one a line.
/// </summary>
public class Host
{
	const BindingFlags all_members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	public Host(string scene_name)
	{
		if (!Scenes.all.TryGetValue(scene_name, out Action build))
			throw new ArgumentException("no scene " + scene_name + "; the scenes are: " + string.Join(", ", Scenes.all.Keys));
		// Both cultures are set to invariant so numbers printed without an explicit culture still
		// use a dot, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		// Player_Loop is static, so it is reset before the new scene is loaded into it.
		Player_Loop.Reset();
		Player_Loop.Load_Scene(build);
	}

	/// <summary>
	/// Runs one command; returns false once the program is to end.
	/// </summary>
	public bool Execute(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are skipped and never end the program.
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		try
		{
			switch (words[0])
			{
				case "press": Input.Set_Key(Parse<KeyCode>(Word(words, 1)), true); break;
				case "release": Input.Set_Key(Parse<KeyCode>(Word(words, 1)), false); break;
				case "mouse": Input.Set_Mouse(Parse<float>(Word(words, 1)), Parse<float>(Word(words, 2))); break;
				case "wait": Wait(Parse<float>(Word(words, 1))); break;
				case "show": Show(Find(Word(words, 1)), output); break;
				case "set": Set(words, output); break;
				case "call": Call(words, output); break;
				default: throw new ArgumentException("unknown command " + words[0]);
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is MissingMemberException || e is InvalidCastException)
		{
			output.WriteLine("error: " + e.Message);
		}
		return !Player_Loop.quit_requested;
	}

	static string Word(string[] words, int index)
	{
		if (index >= words.Length) throw new ArgumentException("missing a word after " + string.Join(" ", words));
		return words[index];
	}

	/// <summary>
	/// Runs frames for that much unscaled game time.
	/// </summary>
	void Wait(float seconds)
	{
		double elapsed = 0;
		// The 1e-6 slack stops float drift from adding a frame, so waiting 1 at 60 fps runs 60
		// frames. Any positive wait runs at least one frame, and zero or less runs none. A
		// targetFrameRate of 0 or less steps 1/60 s.
		while (elapsed + 1e-6 < seconds && !Player_Loop.quit_requested)
		{
			elapsed += Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : 1.0 / 60.0;
			Player_Loop.Run_Frame();
		}
	}

	/// <summary>
	/// The first object with that name in Player_Loop.objects wins, and later namesakes cannot be
	/// reached.
	/// </summary>
	public static GameObject Find(string name)
	{
		foreach (GameObject g in Player_Loop.objects)
			if (g.name == name) return g;
		throw new ArgumentException("no object " + name);
	}

	static Component Find_Component(GameObject g, string type_name)
	{
		foreach (Component c in g.GetComponents<Component>())
			if (c.GetType().Name == type_name) return c;
		throw new ArgumentException(g.name + " has no " + type_name);
	}

	void Set(string[] words, TextWriter output)
	{
		// This splits at the first dot only, so "Sensor.a.b" gives the component Sensor and the
		// path a.b. With no dot, Word reports the missing word.
		string[] path = Word(words, 2).Split('.', 2);
		Assign(Find_Component(Find(Word(words, 1)), path[0]), Word(path, 1), Word(words, 3));
	}

	/// <summary>
	/// Sets a field or property along a path a.b as the Inspector would; a property's setter runs.
	/// </summary>
	public static void Assign(object target, string path, string value)
	{
		string[] names = path.Split('.');
		for (int i = 0; i < names.Length - 1; i++) target = Member_Value(target, names[i]);
		string name = names[names.Length - 1];
		FieldInfo field = target.GetType().GetField(name, all_members);
		PropertyInfo property = target.GetType().GetProperty(name, all_members);
		if (field != null) field.SetValue(target, Parse(value, field.FieldType));
		else if (property != null && property.CanWrite) property.SetValue(target, Parse(value, property.PropertyType));
		else throw new ArgumentException(target.GetType().Name + " has no member " + name);
	}

	static object Member_Value(object target, string name)
	{
		// This walks the base types because GetField and GetProperty do not return private members
		// declared in a base class. The most derived match wins, and a field wins over a property.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, all_members | BindingFlags.DeclaredOnly);
			if (field != null) return field.GetValue(target);
			PropertyInfo property = t.GetProperty(name, all_members | BindingFlags.DeclaredOnly);
			if (property != null) return property.GetValue(target);
		}
		throw new ArgumentException(target.GetType().Name + " has no member " + name);
	}

	void Call(string[] words, TextWriter output)
	{
		object target = null;
		Type type;
		int first_argument = 2;
		string[] path = Word(words, 1).Split('.');
		// A first word with exactly one dot names a static method, Class.Method. Otherwise the
		// first word is an object and the second is Component.Method, so an object whose name has
		// one dot is read as a class.
		if (path.Length == 2)
		{
			type = Find_Type(path[0]);
		}
		else
		{
			path = Word(words, 2).Split('.');
			if (path.Length != 2) throw new ArgumentException("call takes Component.Method");
			target = Find_Component(Find(words[1]), path[0]);
			type = target.GetType();
			first_argument = 3;
		}
		int count = words.Length - first_argument;
		foreach (MethodInfo method in type.GetMethods(all_members))
		{
			// The first method with that name, argument count and static or instance kind is used;
			// overloads with equal counts are not told apart by type.
			if (method.Name != path[1] || method.GetParameters().Length != count || method.IsStatic != (target == null)) continue;
			var arguments = new object[count];
			for (int i = 0; i < count; i++) arguments[i] = Parse(words[first_argument + i], method.GetParameters()[i].ParameterType);
			object result = method.Invoke(target, arguments);
			if (method.ReturnType != typeof(void)) output.WriteLine(Format(result));
			return;
		}
		throw new ArgumentException(type.Name + " has no method " + path[1] + " taking " + count + " arguments");
	}

	static Type Find_Type(string name)
	{
		foreach (Assembly assembly in new[] { typeof(Vectorf).Assembly, typeof(Vector3).Assembly })
			foreach (Type t in assembly.GetTypes())
				if (t.Name == name) return t;
		throw new ArgumentException("no class " + name);
	}

	static T Parse<T>(string text) { return (T)Parse(text, typeof(T)); }

	static object Parse(string text, Type type)
	{
		if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
		if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
		if (type == typeof(bool)) return bool.Parse(text);
		if (type == typeof(string)) return text;
		if (type == typeof(LayerMask)) return (LayerMask)int.Parse(text, CultureInfo.InvariantCulture);
		if (type.IsEnum)
		{
			// Names are case-sensitive. IsDefined rejects a number such as "7" that TryParse
			// accepts but no member has.
			if (Enum.TryParse(type, text, false, out object value) && Enum.IsDefined(type, value)) return value;
			throw new ArgumentException("no " + type.Name + " named " + text);
		}
		if (type == typeof(Vector3))
		{
			string[] parts = text.Split(',');
			// Commands split on spaces, so a vector is written without any, as in 1,2,3.
			if (parts.Length != 3) throw new FormatException("a vector is written x,y,z");
			return new Vector3(Parse<float>(parts[0]), Parse<float>(parts[1]), Parse<float>(parts[2]));
		}
		throw new ArgumentException("cannot write a " + type.Name);
	}

	/// <summary>
	/// The object's pose, then each component's Inspector fields and what the engine holds for it.
	/// </summary>
	static void Show(GameObject g, TextWriter output)
	{
		output.WriteLine(g.name + "  position " + g.transform.position + "  rotation " + g.transform.rotation.eulerAngles + "  active " + g.activeInHierarchy);
		foreach (Component c in g.GetComponents<Component>())
		{
			if (c is Transform) continue;
			output.WriteLine("  " + c.GetType().Name);
			if (c.GetType().Assembly == typeof(Component).Assembly) Show_Engine_State(c, output);
			else Show_Fields(c, "", output);
			if (c is MonoBehaviour m && GUILayout.drawn.TryGetValue(m, out List<string> boxes))
				output.WriteLine("    OnGUI drew " + Format(boxes));
		}
	}

	static void Show_Fields(object target, string prefix, TextWriter output)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(HideInInspector))) continue;
				object value = f.GetValue(target);
				if (value != null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !(value is IEnumerable))
					Show_Fields(value, prefix + f.Name + ".", output);
				else
					output.WriteLine("    " + prefix + f.Name + " = " + Format(value));
			}
	}

	static void Show_Engine_State(Component c, TextWriter output)
	{
		var shown = new HashSet<string>();
		for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if (!f.FieldType.IsNested) output.WriteLine("    " + f.Name + " = " + Format(f.GetValue(c)));
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if (p.GetIndexParameters().Length == 0 && shown.Add(p.Name)) output.WriteLine("    " + p.Name + " = " + Format(p.GetValue(c)));
		}
		if (c is Behaviour b) output.WriteLine("    enabled = " + b.enabled);
	}

	static string Format(object value)
	{
		switch (value)
		{
			// Case order matters. String comes before IEnumerable, or text would print as a list
			// of characters. GameObject comes before Object to print the bare name, and
			// IDictionary before IEnumerable to print key: value pairs.
			case null: return "None";
			// This prints up to four decimals with trailing zeros dropped: 1.23456 gives 1.2346
			// and 2 gives 2.
			case float f: return f.ToString("0.####", CultureInfo.InvariantCulture);
			case string s: return "\"" + s + "\"";
			case GameObject g: return g.name;
			case UnityEngine.Object o: return o ? o.name + " (" + o.GetType().Name + ")" : "None";
			case Material m: return m.color.ToString();
			case Quaternion q: return q.eulerAngles.ToString();
			case IDictionary d:
				var entries = new List<string>();
				foreach (DictionaryEntry e in d) entries.Add(Format(e.Key) + ": " + Format(e.Value));
				return "{" + string.Join(", ", entries) + "}";
			case IEnumerable items:
				var list = new List<string>();
				foreach (object item in items) list.Add(Format(item));
				return "[" + string.Join(", ", list) + "]";
			default: return value.ToString();
		}
	}
}
