using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A run of the game as the player starts it: a persistent object with BetterPrefs (Encrypted off) and Manager.
static class TestGame
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static Manager Start(string dataDir)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		GameObject go = new GameObject("Manager");
		go.SetActive(false);
		BetterPrefs prefs = go.AddComponent<BetterPrefs>();
		typeof(BetterPrefs).GetField("Encrypted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefs, false);
		Manager manager = go.AddComponent<Manager>();
		go.SetActive(true);
		Engine.Step();
		return manager;
	}

	// Quits (prefs saved to the PlayerPrefs file) and starts a new run on the same data.
	public static Manager Restart(string dataDir)
	{
		Application.Quit();
		return Start(dataDir);
	}
}
