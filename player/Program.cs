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
	// Root name -> the components created, one object each, in order; "Type(Field=Other,...)" sets a field
	// to the object made for Other (a GameObject, its transform or component of the field's type, or adds
	// it to a list).
	public static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
	{
		{ "RapidRuntime", new[] { "Rapid.Unity.RapidRuntime" } },
		{ "LanguageDatabase", new[] { "Rapid.Unity.RapidRuntime", "Rapid.Unity.Localization.LanguageDatabase" } },
		{ "MovieApp", App("ZalteVio.Movies.MovieApp") },
		{ "Game1", MiniGame("ZalteVio.Movies.Game1") },
		{ "Game2", MiniGame("ZalteVio.Movies.Game2") },
		{ "Game3", MiniGame("ZalteVio.Movies.Game3") },
		{ "Game4", MiniGame("ZalteVio.Movies.Game4") },
		{ "Game5", MiniGame("ZalteVio.Movies.Game5") },
		{ "Game6", MiniGame("ZalteVio.Movies.Game6") },
		{ "Game7", MiniGame("ZalteVio.Movies.Game7") },
		{ "Game8", MiniGame("Game8") },
		{ "Game9", MiniGame("ZalteVio.Movies.Game9") },
		{ "Game10", MiniGame("ZalteVio.Movies.Game10") },
		{ "Gaming1", MiniGame("Gaming1") },
		{ "Gaming2", MiniGame("ZalteVio.Movies.Gaming2") },
		{ "Gaming6", MiniGame("ZalteVio.Movies.Gaming6") },
		{ "Gaming8", MiniGame("Gaming8") },
		{ "Gaming1378", MiniGame("Gaming1378") },
		{ "LabGame", MiniGame("ZalteVio.Movies.LabGame") },
		{ "TDGame", MiniGame("ZalteVio.Movies.TDGame") },
		{ "policeGaming", MiniGame("ZalteVio.Movies.policeGaming") },
		{ "BookApp", App("ZalteVio.Books.BookApp") },
		{ "IndiaGameApp", App("ZalteVio.BoardGames.IndiaGameApp") },
		{ "FourInARow", new[] { "ZalteVio.FIARN.MainScreenAndChoosePlayer", "ZalteVio.FIARN.PlayArea" } },
		{ "PoliceBoard", new[] { "ZalteVio.Police.Sounds", "ZalteVio.Police.MainScreenAndPlayerSelect", "ZalteVio.Police.Game" } },
		{ "WheelRace", new[] { "MainScreenAndPlayerSelect", "GameState", "GameInfo" } },
		{ "DiceRace", new[] { "DiceManager", "AIManager", "FortuneWheel" } },
		{ "PoliceCarDice", new[] { "UIControllerScript", "AIAutometicTurnCheckTurn" } },
		{ "SpinnerRace", new[] { "Game", "ToddlerFlyGame.MainScreenAndPlayerSelect" } },
		{ "LuckyUnLucky", new[] { "LuckyUnLucky.Game", "LuckyUnLucky.MainScreenAndPlayerSelect" } },
		{ "FireGame", new[] { "FireGame.Game", "FireGame.MainScreenAndPlayerSelect" } },
		{ "NewFlyGame", new[] { "NewFlyGame.Game", "NewFlyGame.MainScreenAndPlayerSelect" } },
		{ "HelicopterGame", new[] { "HelicopterGame", "HeliMovment", "MovmentScript(Heli=HeliMovment)", "UvScrollScript" } },
		{ "CityBuild", new[] { "CityBuildScript", "CityButton", "MenuScript", "DragScript", "CitySliderScript", "CarAI" } },
		{ "ToddlerGarageApp", App("ZalteVio.ToddlerGarage.ToddlerGarageApp") },
		{ "HiddenObject", new[] { "GameScript", "ZalteVio.ToddlerGarage.MenuScript", "StarCheck" } },
		{ "WelvoRiaApp", App("ZalteVio.WelvoRia.WelvoRiaApp") },
		{ "WelvoRiaAppSprak", App("ZalteVio.WelvoRia.WelvoRiaAppSprak") },
		{ "BeadBoard", App("ZalteVio.BeadBoard") },
		{ "Streaming", new[] { "Rapid.Unity.RapidRuntime", "Rapid.Unity.Localization.LanguageDatabase", "MovieLinker", "FileStreamer",
			"ZalteVio.MovieManagerScreen", "ZalteVio.DownloadScreen" } },
	};

	static string[] App(string app)
	{
		string name = app.Substring(app.LastIndexOf('.') + 1);
		return new[] { "Rapid.Unity.RapidRuntime", "Rapid.Unity.Localization.LanguageDatabase", app, "ZalteVio.InputHub(AppHandle=" + name + ")" };
	}

	// A mini-game is hosted by the movie app, which initializes the games in its list.
	static string[] MiniGame(string game)
	{
		string name = game.Substring(game.LastIndexOf('.') + 1);
		return new[] { "Rapid.Unity.RapidRuntime", "Rapid.Unity.Localization.LanguageDatabase", "ZalteVio.Movies.MovieApp(Games=" + name + ")", game,
			"ZalteVio.InputHub(AppHandle=MovieApp)" };
	}

	// What a scene holds for the framework's components beside the blank placeholders.
	static readonly Dictionary<string, Action<Component>> Scene = new Dictionary<string, Action<Component>>
	{
		{ "LanguageDatabase", c => {
			var db = (Rapid.Unity.Localization.LanguageDatabase)c;
			db.LanguageFiles = new List<Rapid.Unity.Localization.LanguageFileReference> {
				new Rapid.Unity.Localization.LanguageFileReference { ResourcePath = "Language/Text" } };
			db.TextFiles = new TextAsset[0];
			db.FallbackMappings = new Rapid.Unity.Localization.LanguageMapping[0]; } },
		{ "UvScrollScript", c => c.gameObject.AddComponent<MeshRenderer>() },
		{ "CarAI", c => c.gameObject.AddComponent<MeshRenderer>() },
		// The movie server's settings (the code adds "http://") and, with MOVIE set, a tap on that movie.
		{ "MovieLinker", c => {
			var linker = (MovieLinker)c;
			linker.ServerUrl = (Environment.GetEnvironmentVariable("MOVIE_SERVER") ?? "").Replace("http://", "").TrimEnd('/');
			linker.ServerMoviePath = Environment.GetEnvironmentVariable("MOVIE_PATH") ?? "/movies";
			if (Environment.GetEnvironmentVariable("MOVIE") != null)
				c.gameObject.AddComponent<MovieRequest>(); } },
	};

	// Stands in for a tap on the movie named by MOVIE: streams it once the scene has started.
	class MovieRequest : MonoBehaviour
	{
		void Start()
		{
			MovieLinker.Instance.StreamMovie(Environment.GetEnvironmentVariable("MOVIE"));
		}
	}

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
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; frame < frames; frame++)
		{
			// Frames take real time, as the engine's do, so that answers from a network arrive in step.
			int ahead = (int)(frame * 1000L / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				System.Threading.Thread.Sleep(ahead);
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
		var made = new List<Component>();
		var sets = new List<KeyValuePair<Component, string[]>>();
		foreach (string entry in Roots[root])
		{
			string typeName = entry.Split('(')[0];
			Type type = game.GetType(typeName) ?? game.GetTypes().First(t => t.Name == typeName);
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			made.Add(go.AddComponent(type));
			if (entry.Contains("("))
				foreach (string set in entry.Split('(')[1].TrimEnd(')').Split(','))
					sets.Add(new KeyValuePair<Component, string[]>(made[made.Count - 1], set.Split('=')));
		}
		foreach (var set in sets)
		{
			FieldInfo field = set.Key.GetType().GetField(set.Value[0]);
			GameObject other = made.First(m => m.GetType().Name == set.Value[1]).gameObject;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(set.Key, other);
			else if (field.FieldType == typeof(Transform))
				field.SetValue(set.Key, other.transform);
			else if (typeof(IList).IsAssignableFrom(field.FieldType))
				((IList)(field.GetValue(set.Key) ?? Blank(field.FieldType, field.Name, null))).Add(other.GetComponent(field.FieldType.GetGenericArguments()[0]));
			else
				field.SetValue(set.Key, other.GetComponent(field.FieldType));
		}
		var blanks = new List<GameObject>();
		foreach (Component component in made)
		{
			Action<Component> setup;
			if (Scene.TryGetValue(component.GetType().FullName, out setup) || Scene.TryGetValue(component.GetType().Name, out setup))
				setup(component);
			FillReferences(component, made, blanks, 2);
		}
		if (Camera.main == null)
		{
			Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			camera.orthographic = true;
		}
		foreach (GameObject go in blanks.Concat(made.Select(m => m.gameObject)))
			go.SetActive(true);
	}

	// Serialized references the code reads get the scene's root component of the field's type, else blank
	// placeholder objects of that type, whose own references are filled likewise to the given depth.
	public static void FillReferences(object owner, List<Component> roots, List<GameObject> blanks, int depth)
	{
		for (Type t = owner.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || field.IsInitOnly || !IsEmpty(field.GetValue(owner)))
					continue;
				// A link to another object of the owner's own kind (a forwarder, a next) is not filled with a blank.
				object value = roots.FirstOrDefault(c => field.FieldType.IsInstanceOfType(c) && field.FieldType.Assembly == c.GetType().Assembly)
					?? (field.FieldType.IsInstanceOfType(owner) ? null : Blank(field.FieldType, field.Name, blanks));
				if (value == null)
					continue;
				field.SetValue(owner, value);
				if (value is Component && !roots.Contains((Component)value) && depth > 0)
					FillReferences(value, roots, blanks, depth - 1);
			}
		}
	}

	static bool IsEmpty(object value)
	{
		return value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null);
	}

	// Placeholders are made inactive (listed in blanks) so that they wake once filled.
	static object Blank(Type type, string name, List<GameObject> blanks)
	{
		if (type == typeof(GameObject))
			return new GameObject(name);
		if (type == typeof(Collider))
			type = typeof(BoxCollider);
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			blanks.Add(go);
			// A blank fade stands on a blank quad, as a scene's fade tints the quad on its object.
			if (typeof(Rapid.Unity.Behaviours.ColorTweener).IsAssignableFrom(type)) go.AddComponent<Rapid.Sprites.SpriteQuad>();
			return go.AddComponent(type);
		}
		// Missing art: a blank material or texture.
		if (type == typeof(Material))
			return new Material((Shader)null);
		if (type == typeof(Texture) || type == typeof(Texture2D))
			return new Texture2D(1, 1);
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

	// The apps' Resources folder, found from the program or the working folder up to the repository root.
	static string ShippedResources()
	{
		foreach (string start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
			for (string dir = start; dir != null; dir = System.IO.Path.GetDirectoryName(dir))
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
