using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The screens around the grid in the Game scene, driven as the player does: clicks on Buttons, drags on the grid.
public class InGameTests
{
	static GameObject Find(string path) { return Player.FindActive(path); }
	static string Text(string path) { return Find(path).GetComponent<Text>().text; }
	static void Click(string path) { Assert.True(EventSystem.Click(Find(path)), "click " + path); Engine.Step(); }
	static bool InputOn(sc_Grid grid) { return grid.slots[0, 0].GetComponent<sc_SlotInput>().enabled; }

	[Fact]
	public void Hud()
	{
		sc_Grid grid = TestGame.Level(5);
		MatchManager m = MatchManager.Instance;
		PointsUI points = Find("Header/Points").GetComponent<PointsUI>();
		float[] stars = m.levelRules.stars_thresholds;
		Assert.Equal((stars[0] / stars[2], stars[1] / stars[2], 1f), (points.starsLines[0].anchorMin.x, points.starsLines[1].anchorMin.x, points.starsLines[2].anchorMin.x));
		(int, int)[] path = GameTests.FindPath(grid, true, 4);
		Assert.True(Player.Drag(path));
		Engine.RunSeconds(3f);
		Assert.Equal((m.levelRules.timers_allowedMoves - 1).ToString(), Text("Header/Moves/Dark/Light/Text"));
		Assert.Equal(m.Scores.tilesDestroyed + "/" + m.levelRules.objective_tilesToDestroy, Text("Header/Objectives/0/Title"));
		Assert.Equal(m.Scores.score.ToString(), Text("Header/Points/Text"));
		Assert.Equal(m.Scores.score / stars[2], points.bar.fillAmount, 2);
		Assert.Equal(m.Scores.XploderPercentage_temp, Find("Header/Bonus").GetComponent<Image>().fillAmount, 2);
		Transform word = GameUI.Instance.currentWord;
		Assert.Equal(path.Length, word.Cast<Transform>().Count(l => l.gameObject.activeSelf));
		Assert.Equal(Color.green, word.GetChild(0).GetChild(0).GetComponent<Image>().color);
		Assert.False(Find("Header/Objectives/1") != null || Find("Header/Objectives/2") != null || Find("Header/Objectives/3") != null);
	}

	[Fact]
	public void StartPopup()
	{
		sc_Grid grid = TestGame.Level(5);
		Assert.Equal("LIVELLO 5", Text("GameStart/Popup/Title"));
		Assert.Equal("USA " + MatchManager.Instance.levelRules.objective_tilesToDestroy + " LETTERE", Text("GameStart/Popup/0/Title"));
		Assert.False(InputOn(grid));
		Engine.RunSeconds(2.5f);
		Assert.True(InputOn(grid)); // closed by itself after its time
		Assert.Null(Find("GameStart"));

		grid = TestGame.Level(20);
		Assert.Equal("SCOPPIA LE GELATINE", Text("GameStart/Popup/1/Title"));
		Click("GameStart");
		Engine.RunSeconds(0.6f);
		Assert.Null(Find("GameStart"));
		Assert.True(InputOn(grid));
	}

	// A word on the grid (waiting for the grid to take input), then time for it to settle.
	static void Word(sc_Grid grid, float wait = 2f)
	{
		Assert.True(Player.Drag(GameTests.FindPath(grid, true, 3)));
		Engine.RunSeconds(wait);
	}

	[Fact]
	public void Tutorial()
	{
		sc_Grid grid = TestGame.Level(1);
		TutorialUI tutorial = GameUI.Instance.tutorialUI;
		Engine.RunSeconds(3f);
		Assert.Equal((0, 0, false), (tutorial.currentIndex, tutorial.currentMessage, InputOn(grid)));
		Assert.Equal("Forma parole con le lettere della griglia.", Text("Tutorial/Text"));
		Click("Tutorial/Continue");
		Assert.Null(Find("Tutorial/Continue")); // waits for a move
		Word(grid);
		Assert.Equal(2, tutorial.currentMessage);
		for (int i = 0; i < 3; i++) Click("Tutorial/Continue");
		Assert.Equal("Ora forma un'altra parola.", Text("Tutorial/Text"));
		Word(grid);
		Assert.Equal(-1, tutorial.currentIndex);
		Assert.Null(Find("Tutorial"));
		Assert.True(InputOn(grid));
		Assert.True(BetterPrefs.GetBool("T_0", false));
		Engine.LoadSceneNow("Game");
		Engine.RunSeconds(1f);
		Assert.True(MatchManager.Instance.levelRules.powerup_xploder);
		Assert.Equal(-1, GameUI.Instance.tutorialUI.currentIndex);
	}

	[Fact]
	public void LevelHelp()
	{
		TestGame.Level(2, true);
		Assert.Null(Find("GameUI/Help"));
		TestGame.Level(12, true);
		Engine.RunSeconds(3f);
		Click("GameUI/Help");
		Assert.Equal((TutorialUI.LEVEL_HELP, "https://video.example/help/level_12.html"), (GameUI.Instance.tutorialUI.currentIndex, GameUI.Instance.tutorialUI.helpVideoURL));
		Assert.StartsWith("Fai cadere il segnalino", Text("Tutorial/Text"));
		Assert.NotNull(Find("Tutorial/Video"));
		Click("Tutorial/Continue");
		Assert.Null(Find("Tutorial"));
	}

	[Fact]
	public void EndScreenWon()
	{
		var logs = new System.Collections.Generic.List<string>();
		Application.LogCallback log = (text, stack, type) => logs.Add(text);
		sc_Grid grid = TestGame.Level(3);
		MatchManager m = MatchManager.Instance;
		int coins = Manager.Instance.Coins;
		Application.logMessageReceived += log;
		try
		{
			while (!sc_GameReferee.Instance.gameHasEnded) Word(grid, 1f);
			Engine.RunSeconds(20f);
		}
		finally { Application.logMessageReceived -= log; }
		int stars = m.levelRules.stars_thresholds.Count(t => m.Scores.score >= t);
		Assert.True(stars > 0);
		Assert.Contains(logs, l => l.StartsWith("Analytics GameWon") && l.Contains("stars=" + stars + ","));
		Assert.Equal("LIVELLO 3", Text("Game End/Top/Level"));
		Assert.Equal(m.Scores.score.ToString(), Text("Center/Back/Scores/Score/Value"));
		Assert.Equal(m.Scores.score.ToString(), Text("Center/Back/Scores/Best/Value"));
		Assert.Equal("+" + 3 * stars + "!", Text("Coins/Back/Value/Text"));
		Assert.Equal(coins + 3 * stars, Manager.Instance.Coins);
		Assert.Equal(stars, Enumerable.Range(1, 3).Count(i => Find("Stars/Star" + i + "/Unlocked").transform.localScale == Vector3.one));
		Assert.Equal((m.Scores.score, 0), (SocialManager.GetScore(2), SocialManager.GetScore(3)));
		Assert.Equal("AVANTI", Text("Center/Continue Button/Text"));
		Click("Center/Continue Button");
		Assert.Equal(("Home", 2), (Engine.LoadedScene, Manager.FinishedLevel));
	}
}
