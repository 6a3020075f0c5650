// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, a dictionary kept in a file under persistentDataPath. Only the members the project's code calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Values are int, float or string; the file holds one "i|f|s <tab> key <tab> value" line per key, key and value escaped.
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = Load(path);
					s_LoadedFrom = path;
				}
				return s_Values;
			}
		}

		static Dictionary<string, object> Load(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Uri.UnescapeDataString(parts[1]);
				string value = Uri.UnescapeDataString(parts[2]);
				int i;
				float f;
				if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
				else if (parts[0] == "s") values[key] = value;
			}
			return values;
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture)
					: kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : (string)kv.Value;
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
	}
}
