// Engine stand-in: Application (scene loading through the engine's scene registry, data path, quitting, URLs) and Screen.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static bool quitting;
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".parole-game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>
		/// Settable here so that tests can cut the network. In Unity this property is read-only and
		/// reports the device's connection.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Always "1.0" in this stub. Unity gives the version set in the Player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static bool isQuitting { get { return quitting; } }
		// The engine's own licence: this stand-in is not a Pro engine.
		public static bool HasProLicense() { return false; }

		public static int loadedLevel { get { return Engine.SceneIndex(Engine.LoadedScene); } }
		public static string loadedLevelName { get { return Engine.LoadedScene; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true); }

		public static void Quit()
		{
			if (quitting) return;
			quitting = true;
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}
		public static event Action<string> urlOpened;
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); urlOpened?.Invoke(url); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320f;
	}
}
