using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A new run of the game: its own data folder, the engine's objects forgotten.
static class Runs
{
	public static string Fresh(string dir = null)
	{
		dir = dir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Engine.Reset();
		return dir;
	}

	// BetterPrefs as the scenes hold it: Encrypted off.
	public static BetterPrefs Prefs()
	{
		BetterPrefs prefs = new GameObject("BetterPrefs").AddComponent<BetterPrefs>();
		typeof(BetterPrefs).GetField("Encrypted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefs, false);
		return prefs;
	}
}
