// Stand-in for the Unity engine's Application (UnityEngine), written for this project: scene loading through
// EngineLoop (the load happens at the start of the next frame), the data folders chosen by StandInSettings,
// and the plain player settings the scripts read.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string m_loadedLevelName = "";

		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { EngineLoop.RequestLoad(name, true); }

		public static string loadedLevelName { get { return m_loadedLevelName; } }

		internal static void SetLoadedLevel(string name) { m_loadedLevelName = name ?? ""; }

		// StandInSettings.DataPath (created on first use).
		public static string persistentDataPath
		{
			get
			{
				string path = StandInSettings.DataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Logged only: nothing is opened.
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
