// Engine stand-in: Application (scene loading through the engine's scene registry, data path, quitting, URLs) and Screen.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { WindowsEditor = 7, Android = 11, IPhonePlayer = 8, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10, Italian = 21, Unknown = 43 }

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
		public static string temporaryCachePath { get { return persistentDataPath; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Italian; } }
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static string version { get { return "1.0"; } }
		public static string bundleIdentifier { get { return "com.game.parole"; } }
		public static bool isQuitting { get { return quitting; } }
		// The engine's own licence: this stand-in is not a Pro engine.
		public static bool HasProLicense() { return false; }

		public static int loadedLevel { get { return Engine.SceneIndex(Engine.LoadedScene); } }
		public static string loadedLevelName { get { return Engine.LoadedScene; } }
		public static int levelCount { get { return Engine.SceneCount; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index), false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(Engine.SceneName(index), false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.RequestLoad(Engine.SceneName(index), true); }

		public static void Quit()
		{
			if (quitting) return;
			quitting = true;
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}
		public static event Action<string> urlOpened;
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); urlOpened?.Invoke(url); }
		public static void CaptureScreenshot(string file) { Debug.Log("CaptureScreenshot " + file); }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
