using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class BasicsTests
{
	[Fact]
	public void SavedPreferences_WrittenOnForceSavePauseAndQuit_ReadBackInANewRun()
	{
		string dir = TestGame.Fresh();
		BetterPrefs prefs = TestGame.Prefs();
		DateTime when = new DateTime(2021, 3, 4, 5, 6, 7);
		BetterPrefs.SetString("name", "Anna");
		BetterPrefs.SetInt("coins", 1);
		BetterPrefs.SetBool("music", true);
		BetterPrefs.SetDateTime("last", when);
		BetterPrefs.SetInt("coins", 42);
		Assert.Equal(42, BetterPrefs.GetInt("coins"));
		// PlayerPrefs still holds 1, not 42, because the later change reaches it only when
		// ForceSave writes the held values.
		Assert.Equal("1", PlayerPrefs.GetString("coins"));
		prefs.ForceSave();
		Assert.Equal("42", PlayerPrefs.GetString("coins"));

		BetterPrefs.SetBool("music", false);
		Engine.Broadcast("OnApplicationPause", true);
		// The pause message alone saves the change, and a false bool is stored as the string 0.
		Assert.Equal("0", PlayerPrefs.GetString("music"));

		BetterPrefs.SetString("name", "Bea");
		Application.Quit();
		Assert.Equal("Bea", PlayerPrefs.GetString("name"));

		// A new run on the same save folder, so every value, the DateTime included, must come back
		// from what was written to disk.
		TestGame.Fresh(dir);
		TestGame.Prefs();
		Assert.Equal("Bea", BetterPrefs.GetString("name"));
		Assert.Equal(42, BetterPrefs.GetInt("coins"));
		Assert.False(BetterPrefs.GetBool("music"));
		Assert.Equal(when, BetterPrefs.GetDateTime("last", DateTime.MinValue));
	}

	[Fact]
	public void Logging_GoesThroughDebug_WithTimestampAndCaller()
	{
		TestGame.Fresh();
		var logged = new List<KeyValuePair<string, LogType>>();
		Application.LogCallback listen = (text, stack, type) => logged.Add(new KeyValuePair<string, LogType>(text, type));
		Application.logMessageReceived += listen;
		try
		{
			BetterLog.timeStamp = true;
			BetterLog.Log("ciao", null, 3);
			// With origin off, the error is logged as its bare text, which the second assert
			// checks.
			BetterLog.timeStamp = BetterLog.origin = false;
			BetterLog.LogError("guasto");
		}
		finally
		{
			Application.logMessageReceived -= listen;
			BetterLog.timeStamp = false;
			BetterLog.origin = true;
		}
		// With both flags on, the first line holds the bracketed time and the calling test method,
		// and after a newline come the arguments joined by spaces, with null written as NULL.
		Assert.Matches(@"^\[\d\d:\d\d\.\d\d\.\d\d\d\] - BasicsTests\.Logging_GoesThroughDebug_WithTimestampAndCaller\nciao NULL 3$", logged[0].Key);
		Assert.Equal(LogType.Log, logged[0].Value);
		Assert.Equal(new KeyValuePair<string, LogType>("guasto", LogType.Error), logged[1]);
	}

	[Fact]
	public void MainThreadQueue_RunsAnotherThreadsActionInTheNextUpdate()
	{
		TestGame.Fresh();
		Threader.Init();
		int ranOn = -1;
		Thread other = new Thread(() => Threader.RunOnUIThread(() => ranOn = Environment.CurrentManagedThreadId));
		other.Start();
		other.Join();
		// Joining the thread is not enough: the action only waits in Threader's queue until
		// Engine.Step runs a frame on this thread.
		Assert.Equal(-1, ranOn);
		Engine.Step();
		Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
	}

	[Fact]
	public void DownloadWithFallback_GivesTheFirstServedUrl_OrNull()
	{
		TestGame.Fresh();
		// none starts non-null, so the final Assert.Null shows that the callback really ran and
		// was given null.
		WWW served = null, none = new WWW("http://nowhere.test/");
		// The URLs are tried in order: the missing file and the unreachable host fail, and the
		// third one serves the text. The second MultiWWW has no good URL left and reports null.
		new MultiWWW(w => served = w, "http://fallback.test/missing.txt", "http://nowhere.test/hello.txt", "http://fallback.test/hello.txt");
		new MultiWWW(w => none = w, "http://fallback.test/missing.txt", "http://nowhere.test/hello.txt");
		Engine.RunFrames(10);
		Assert.Equal("http://fallback.test/hello.txt", served.url);
		Assert.Equal("ciao", served.text.Trim());
		Assert.Null(none);
	}
}
