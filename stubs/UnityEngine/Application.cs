// Stand-in for UnityEngine.Application (the Unity engine is not rebuilt): level loading goes through the
// frame loop (EngineHost), which ends the old scene at the end of the frame and has the host build the
// new one; the data paths are folders beside the build output unless the host sets them.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_loadedLevelName = "";
		static int s_loadedLevel = -1;
		static string s_persistentDataPath;
		static string s_temporaryCachePath;

		/// <summary>Android on Linux (the game is a phone game), else the desktop player of the OS; the host may change it.</summary>
		public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.Android;

		/// <summary>The servers are on this machine, so the network reads as reachable unless the host says otherwise.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isEditor
		{
			get { return false; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string version { get; set; } = "1.0";

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>Folder for saved data (PlayerPrefs too): "PersistentData" beside the build output by default.</summary>
		public static string persistentDataPath
		{
			get { return EnsureDirectory(s_persistentDataPath ?? Path.Combine(dataPath, "PersistentData")); }
			set { s_persistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get { return EnsureDirectory(s_temporaryCachePath ?? Path.Combine(dataPath, "TemporaryCache")); }
			set { s_temporaryCachePath = value; }
		}

		static string EnsureDirectory(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		/// <summary>Loads the level at the end of this frame; the old scene's objects are destroyed first.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoad(name, false, false);
		}

		/// <summary>Adds the level's objects to the current scene at the end of this frame.</summary>
		public static void LoadLevelAdditive(string name)
		{
			EngineHost.RequestLoad(name, true, false);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return EngineHost.RequestLoad(name, false, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return EngineHost.RequestLoad(name, true, true);
		}

		/// <summary>No browser here: the address is written to the log.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Asks the host to stop: OnApplicationQuit goes to the scripts at the end of the frame.</summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		internal static void SetLoadedLevel(string name, int index)
		{
			s_loadedLevelName = name;
			s_loadedLevel = index;
		}

		internal static void ResetState()
		{
			s_loadedLevelName = "";
			s_loadedLevel = -1;
		}
	}
}
