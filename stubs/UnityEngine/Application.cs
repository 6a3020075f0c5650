// Stand-in for the Unity engine (UnityEngine): Application. Only the members the project's code calls.
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		// The stand-in's data root: UNITY_STANDIN_DATA if set, else a folder in the system temp folder.
		static string Folder(string name)
		{
			string root = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "UnityStandIn");
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string dataPath { get { return Folder("Data"); } }
		public static string persistentDataPath { get { return Folder("Persistent"); } }
		public static string temporaryCachePath { get { return Folder("Cache"); } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		// Levels load when the player acts on Engine.RequestedLevel, never in the middle of a frame.
		public static bool isLoadingLevel { get { return false; } }

		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }

		// Stand-in only: a test sets the reachability it plays (Engine.Reset clears it); unset, the machine's network decides.
		public static NetworkReachability? Reachability;

		public static NetworkReachability internetReachability
		{
			get { return Reachability ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				switch (culture.TwoLetterISOLanguageName)
				{
					case "iv": return SystemLanguage.English;
					case "hr": case "sr": case "bs": return SystemLanguage.SerboCroatian;
					case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
				}
				string name = culture.EnglishName.Split(' ')[0];
				SystemLanguage language;
				return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
			}
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestedLevel = name;
		}

		// No browser here: the request is only logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
