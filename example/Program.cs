// The host: starts the game server stand-in, builds the scene, runs frames and reads one command
// a line from stdin, then prints what changed on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DeadMosquito.AndroidGoodies;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class Program
{
	public const float FrameTime = 0.05f;

	static Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();
	static HashSet<GameObject> activated = new HashSet<GameObject>();
	static Dictionary<string, int> changes = new Dictionary<string, int>();
	static Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();
	static List<string> sounds = new List<string>();
	static int errorsPrinted;

	public static void Main(string[] args)
	{
		Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "appdata");
		Directory.CreateDirectory(Application.persistentDataPath);
		serverObjects.SERVERADDRESS = GameServer.Start("http://127.0.0.1:0", Application.persistentDataPath) + "/api/";
		AudioController.Played += name => sounds.Add(name);
		Engine.Activated += o => activated.Add(o);
		Scene.Build();
		Settle();
		Print();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "quit") break;
			if (line.Length == 0) continue;
			try { Command(line); }
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
			Settle();
			Print();
		}
	}

	// Runs frames until no web request is pending, and then one more second of frames.
	public static void Settle()
	{
		for (int i = 0; i < 2000 && Engine.Pending; i++) Frame();
		Wait(1f);
	}

	public static void Wait(float seconds)
	{
		for (int i = 0; i < (int)Math.Round(seconds / FrameTime); i++) Frame();
	}

	static void Frame()
	{
		Engine.RunFrame(FrameTime);
		Dictionary<GameObject, string> now = Engine.Objects.Where(o => o.activeInHierarchy).ToDictionary(o => o, PathOf);
		foreach (GameObject o in now.Keys.Where(o => !shown.ContainsKey(o) && (!NewWith(o, now, shown) || activated.Contains(o)))) Change(now[o], true);
		foreach (GameObject o in shown.Keys.Where(o => !now.ContainsKey(o) && !NewWith(o, shown, now))) Change(shown[o], false);
		shown = now;
		activated.Clear();
	}

	// An object that comes or goes with its parent is not named on its own, unless the app showed it.
	static bool NewWith(GameObject o, Dictionary<GameObject, string> current, Dictionary<GameObject, string> before)
	{
		Transform parent = o.transform.parent;
		return parent != null && current.ContainsKey(parent.gameObject) && !before.ContainsKey(parent.gameObject);
	}

	// Objects shown and hidden under one path cancel out.
	static void Change(string path, bool show)
	{
		int earlier;
		changes.TryGetValue(path, out earlier);
		changes[path] = earlier + (show ? 1 : -1);
	}

	public static string PathOf(GameObject o)
	{
		return o.transform.parent == null ? o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;
	}

	static void Print()
	{
		foreach (KeyValuePair<string, int> change in changes.Where(c => c.Value != 0)) Console.WriteLine((change.Value > 0 ? "+" : "-") + change.Key);
		changes.Clear();
		foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
		{
			foreach (UILabel label in o.GetComponents<UILabel>())
			{
				string before;
				if (!labels.TryGetValue(label, out before)) before = string.Empty;
				if ((label.text ?? string.Empty) == before) continue;
				labels[label] = label.text ?? string.Empty;
				Console.WriteLine(PathOf(o) + ": \"" + label.text + "\"");
			}
		}
		foreach (string sound in sounds) Console.WriteLine("sound " + sound);
		sounds.Clear();
		foreach (Exception e in Engine.Errors.Skip(errorsPrinted)) Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
		errorsPrinted = Engine.Errors.Count;
	}

	static void Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return;
			case "gps":
				AGGPS.Fix = words[1] == "off" ? null : new AGGPS.Location
				{
					Latitude = double.Parse(words[1], CultureInfo.InvariantCulture),
					Longitude = double.Parse(words[2], CultureInfo.InvariantCulture),
					Speed = float.Parse(words[3], CultureInfo.InvariantCulture)
				};
				return;
			case "beacon": BluetoothLEHardwareInterface.BeaconRSSI = words[1] == "off" ? (int?)null : int.Parse(words[1]); return;
			case "pick": MediaLibrary.PickedFile = System.IO.Path.GetFullPath(line.Substring(5).Trim()); return;
			case "pause": Engine.Pause(true); return;
			case "resume": Engine.Pause(false); return;
			case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0); return;
		}
		if (words.Length > 1 && words[1] == "=")
		{
			Enter(words[0], line.Substring(line.IndexOf('=') + 1).Trim());
			return;
		}
		int dot = words[0].IndexOf('.');
		if (dot < 0) throw new Exception("unknown command: " + words[0]);
		Tap(words[0].Substring(0, dot), words[0].Substring(dot + 1), line.Substring(words[0].Length).Trim());
	}

	public static void Click(string name, int n)
	{
		GameObject target = Engine.Objects.Where(o => o.name == name && o.activeInHierarchy && o.GetComponents<UIButton>().Length > 0).ElementAtOrDefault(n);
		if (target == null) throw new Exception("no active button " + name + " " + n);
		EventDelegate.Execute(target.GetComponents<UIButton>()[0].onClick);
	}

	// OBJECT.method [args]: a public method of a component on the active object OBJECT.
	public static void Tap(string objectName, string method, string rest)
	{
		GameObject target = Active(objectName);
		foreach (Component c in target.GetComponents<Component>())
		{
			string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == method)
				.OrderBy(x => Math.Abs(x.GetParameters().Length - args.Length)).FirstOrDefault();
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && ps[0].ParameterType == typeof(string)) args = new[] { rest };
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				values[i] = i < args.Length ? Convert(target, args[i], ps[i].ParameterType) : ps[i].DefaultValue;
			}
			m.Invoke(c, values);
			return;
		}
		throw new Exception("no method " + method + " on " + objectName);
	}

	static object Convert(GameObject target, string text, System.Type type)
	{
		if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
		{
			object found = FieldValue(target, text) ?? Active(text);
			return found is GameObject && type != typeof(GameObject) ? ((GameObject)found).GetComponents<Component>().First(type.IsInstanceOfType) : found;
		}
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// OBJECT.field = text, or OBJECT.field[i] = text: types into a UIInput or sets a UIToggle.
	public static void Enter(string target, string text)
	{
		int dot = target.IndexOf('.');
		object field = FieldValue(Active(target.Substring(0, dot)), target.Substring(dot + 1));
		if (field is UIInput) ((UIInput)field).value = text;
		else if (field is UIToggle) ((UIToggle)field).value = bool.Parse(text);
		else throw new Exception(target + " is not an input or a toggle");
	}

	static object FieldValue(GameObject target, string name)
	{
		int index = -1;
		int bracket = name.IndexOf('[');
		if (bracket > 0)
		{
			index = int.Parse(name.Substring(bracket + 1).TrimEnd(']'));
			name = name.Substring(0, bracket);
		}
		foreach (Component c in target.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (f == null) continue;
			object value = f.GetValue(c);
			return index >= 0 ? ((IList)value)[index] : value;
		}
		return null;
	}

	static GameObject Active(string name)
	{
		GameObject found = GameObject.Find(name);
		if (found == null) throw new Exception("no active object " + name);
		return found;
	}
}
