// Stand-in for the Unity engine (UnityEngine): Resources, reading assets from a folder on disk. Only the members the project's code calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// UNITY_STANDIN_RESOURCES if set, else <program folder>/Resources. Text-like files give TextAssets, images give Texture2Ds.
		static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		// Assets no file can hold (prefabs), handed in by a test under their Resources path.
		static readonly Dictionary<string, Object> s_Given = new Dictionary<string, Object>();

		public static void Add(string path, Object asset) { s_Given[path] = asset; }

		static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
				return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
			}
		}

		static bool IsImage(string file)
		{
			return Array.IndexOf(s_ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
		}

		static Type AssetType(string file) { return IsImage(file) ? typeof(Texture2D) : typeof(TextAsset); }

		static Object LoadFile(string file)
		{
			Object asset;
			if (s_Loaded.TryGetValue(file, out asset) && asset) return asset;
			string name = Path.GetFileNameWithoutExtension(file);
			if (IsImage(file))
			{
				Texture2D tex = new Texture2D(2, 2);
				if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
				tex.name = name;
				asset = tex;
			}
			else
			{
				asset = new TextAsset(name, File.ReadAllBytes(file));
			}
			s_Loaded[file] = asset;
			return asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object given;
			if (s_Given.TryGetValue(path, out given) && given && systemTypeInstance.IsInstanceOfType(given)) return given;
			string full = Path.Combine(Root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(full);
			string[] candidates = Directory.GetFiles(dir, file + ".*");
			Array.Sort(candidates, StringComparer.Ordinal);
			foreach (string c in candidates)
			{
				if (Path.GetFileNameWithoutExtension(c) != file) continue;
				if (!systemTypeInstance.IsAssignableFrom(AssetType(c))) continue;
				Object asset = LoadFile(c);
				if (asset != null) return asset;
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string dir = Path.Combine(Root, path.Replace('\\', '/'));
			if (!Directory.Exists(dir)) return found.ToArray();
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				if (!typeof(T).IsAssignableFrom(AssetType(f))) continue;
				T asset = LoadFile(f) as T;
				if (asset != null) found.Add(asset);
			}
			return found.ToArray();
		}

		// The next Load reads the file again.
		public static void UnloadAsset(Object assetToUnload)
		{
			if (ReferenceEquals(assetToUnload, null)) return;
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_Loaded)
				if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
			foreach (string k in keys) s_Loaded.Remove(k);
		}

		// Nothing here holds an asset that nothing uses: the loaded files are let go for the garbage collector.
		public static void UnloadUnusedAssets()
		{
			s_Loaded.Clear();
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.FindObjects(type, true);
		}
	}
}
