using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A new run of the game as the player starts it: its own data folder, the engine's objects forgotten, the scenes
// registered and built by the player's own builders.
static class TestGame
{
	public static string Fresh(string dir = null)
	{
		dir = dir ?? Directory.CreateTempSubdirectory("game-test-").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Engine.Reset();
		// The billing plugin and IAPManager as a new program finds them (their statics outlive a run in the test process).
		const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(IAPManager).GetField("_IsReady", statics).SetValue(null, false);
		typeof(IAPManager).GetField("_IsSupported", statics).SetValue(null, false);
		typeof(IAPManager).GetField("InitCompleteCallback", statics).SetValue(null, null);
		IAPManager.AvailableItems.Clear();
		foreach (FieldInfo f in typeof(GoogleIABManager).GetFields(statics)) f.SetValue(null, null);
		Manager.FinishedLevel = -1; // no level just finished and no slot selected, as a new program starts
		sc_SlotInput.selectedSlots.Clear();
		WordBuffer.currentWord = string.Empty;
		Input.SetDeviceOrientation(DeviceOrientation.Portrait);
		Scenes.Register();
		return dir;
	}

	// BetterPrefs alone, as the scenes hold it: Encrypted off.
	public static BetterPrefs Prefs()
	{
		BetterPrefs prefs = new GameObject("BetterPrefs").AddComponent<BetterPrefs>();
		Scenes.Set(prefs, "Encrypted", false);
		return prefs;
	}

	// The persistent objects (Manager with BetterPrefs, MatchManager) on the data in dir, after their first frame.
	public static Manager Start(string dir = null)
	{
		Fresh(dir);
		Scenes.Persistent();
		Engine.Step();
		return Manager.Instance;
	}

	// Quits (prefs saved to the PlayerPrefs file) and starts a new run on the same data.
	public static Manager Restart(string dir)
	{
		Application.Quit();
		return Start(dir);
	}

	// The Game scene at level n in a new run (where the level was played before, its tutorial stays away).
	public static sc_Grid Level(int level, bool played = false)
	{
		Fresh();
		if (played) PlayerPrefs.SetString("S_" + (level - 1), "1");
		Scenes.Persistent();
		MatchManager.Instance.levelNumber = level - 1;
		Engine.LoadSceneNow("Game");
		Engine.RunSeconds(1f);
		return GameObject.FindGameObjectWithTag("Grid").GetComponent<sc_Grid>();
	}
}
