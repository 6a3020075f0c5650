// The start: a console host doing Unity's part. It creates the root objects of the app or game named
// on its command line as a loaded scene would, steps the engine stand-in's player loop, feeds scripted
// taps and prints the log, then the scene's active objects and any level requested by LoadLevel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	// Root name -> the components created, one object each, in order; "Type(Field=Other)" sets a
	// GameObject field to the object made for Other.
	public static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
	{
		{ "RapidRuntime", new[] { "Rapid.Unity.RapidRuntime" } },
		{ "LanguageDatabase", new[] { "Rapid.Unity.RapidRuntime", "Rapid.Unity.Localization.LanguageDatabase" } },
	};

	// What a scene holds for the framework's components beside the blank placeholders.
	static readonly Dictionary<string, Action<Component>> Scene = new Dictionary<string, Action<Component>>
	{
		{ "LanguageDatabase", c => {
			var db = (Rapid.Unity.Localization.LanguageDatabase)c;
			db.LanguageFiles = new List<Rapid.Unity.Localization.LanguageFileReference> {
				new Rapid.Unity.Localization.LanguageFileReference { ResourcePath = "Language/Text" } };
			db.TextFiles = new TextAsset[0];
			db.FallbackMappings = new Rapid.Unity.Localization.LanguageMapping[0]; } },
	};

	public static int Main(string[] args)
	{
		if (args.Length == 0 || !Roots.ContainsKey(args[0]))
		{
			Console.WriteLine("usage: player <Root> [frames] [taps]   taps: x,y@frame;x,y@frame");
			Console.WriteLine("roots: " + string.Join(" ", Roots.Keys));
			return args.Length == 0 ? 2 : 1;
		}
		int frames = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 120;
		Dictionary<int, Vector3> taps = ParseTaps(args.Length > 2 ? args[2] : "");
		if (Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES") == null)
			Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", ShippedResources());
		Screen.SetResolution(1024, 768, false);
		Load(args[0]);
		for (int frame = 0; frame < frames; frame++)
		{
			Vector3 tap;
			bool down = taps.TryGetValue(frame, out tap);
			if (down)
				Input.SetMousePosition(tap);
			Input.SetMouseButton(0, down);
			Engine.Step(1f / 60f);
		}
		Engine.Quit();
		Console.WriteLine("--- active objects after " + frames + " frames ---");
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
		{
			if (go.activeInHierarchy)
				Console.WriteLine(Path(go.transform) + " " + go.transform.position);
		}
		if (!string.IsNullOrEmpty(Engine.RequestedLevel))
			Console.WriteLine("LoadLevel: " + Engine.RequestedLevel);
		return 0;
	}

	public static Dictionary<int, Vector3> ParseTaps(string text)
	{
		var taps = new Dictionary<int, Vector3>();
		foreach (string tap in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] at = tap.Split('@');
			string[] xy = at[0].Split(',');
			taps[int.Parse(at[1], CultureInfo.InvariantCulture)] = new Vector3(
				float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
		}
		return taps;
	}

	// Creates the root's objects inactive, fills the references a scene would hold, then activates them.
	public static void Load(string root)
	{
		Assembly game = Assembly.Load("Game");
		var made = new List<KeyValuePair<string, GameObject>>();
		var sets = new List<KeyValuePair<Component, string[]>>();
		foreach (string entry in Roots[root])
		{
			string typeName = entry.Split('(')[0];
			Type type = game.GetType(typeName) ?? game.GetTypes().First(t => t.Name == typeName);
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			Component component = go.AddComponent(type);
			Action<Component> setup;
			if (Scene.TryGetValue(type.Name, out setup))
				setup(component);
			FillReferences(component);
			made.Add(new KeyValuePair<string, GameObject>(type.Name, go));
			if (entry.Contains("("))
				sets.Add(new KeyValuePair<Component, string[]>(component, entry.Split('(')[1].TrimEnd(')').Split('=')));
		}
		foreach (var set in sets)
			set.Key.GetType().GetField(set.Value[0]).SetValue(set.Key, made.First(m => m.Key == set.Value[1]).Value);
		if (Camera.main == null)
		{
			Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			camera.orthographic = true;
		}
		foreach (var m in made)
			m.Value.SetActive(true);
	}

	// Serialized references the code reads get blank placeholder objects of the field's type.
	public static void FillReferences(object owner)
	{
		for (Type t = owner.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || field.IsInitOnly || field.GetValue(owner) != null)
					continue;
				object blank = Blank(field.FieldType, field.Name);
				if (blank != null)
					field.SetValue(owner, blank);
			}
		}
	}

	static object Blank(Type type, string name)
	{
		if (type == typeof(GameObject))
			return new GameObject(name);
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			return new GameObject(name).AddComponent(type);
		if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			return ScriptableObject.CreateInstance(type);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(type);
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		return null;
	}

	// The apps' Resources folder, found from the program up to the repository root.
	static string ShippedResources()
	{
		for (string dir = AppContext.BaseDirectory; dir != null; dir = System.IO.Path.GetDirectoryName(dir))
		{
			string res = System.IO.Path.Combine(dir, "002_ZalteVio", "Resources");
			if (System.IO.Directory.Exists(res))
				return res;
		}
		return null;
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
