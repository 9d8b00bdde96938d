/*
 * Drives the screens around the grid in the Game scene through real input, as the file's opening
 * comment says. Each test loads a level with TestGame.Level, clicks Buttons by hierarchy path or
 * drags word paths from GameTests.FindPath, and advances simulated time with Engine. It then
 * compares the texts, sprites and fill amounts on screen with the values held by MatchManager,
 * Manager and sc_GameReferee. The helpers Word and PlayOut play moves and then wait, so that later
 * assertions see animations and popups settled. Coins and lives are set on Manager directly before
 * a purchase or a retry, to choose which branch the button takes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The screens around the grid in the Game scene, driven as the player does: clicks on Buttons, drags on the grid.
public class InGameTests
{
	/// <summary>
	/// A null result means the object is not on screen, which is what the Assert.Null checks rely
	/// on.
	/// </summary>
	static GameObject Find(string path) { return Player.FindActive(path); }
	static string Text(string path) { return Find(path).GetComponent<Text>().text; }
	/// <summary>
	/// Fails the test with the path in its message if the click is not delivered. It then steps one
	/// frame so the handler's effects are visible; callers add RunSeconds when a panel animates.
	/// </summary>
	static void Click(string path) { Assert.True(EventSystem.Click(Find(path)), "click " + path); Engine.Step(); }
	/// <summary>
	/// Only slot [0,0] is read, standing for whether the whole grid takes input.
	/// </summary>
	static bool InputOn(sc_Grid grid) { return grid.slots[0, 0].GetComponent<sc_SlotInput>().enabled; }

	[Fact]
	public void Hud()
	{
		sc_Grid grid = TestGame.Level(5);
		MatchManager m = MatchManager.Instance;
		PointsUI points = Find("Header/Points").GetComponent<PointsUI>();
		float[] stars = m.levelRules.stars_thresholds;
		// Each star marker sits at its threshold divided by the top threshold. For example,
		// thresholds 1000, 2000 and 4000 give anchors 0.25, 0.5 and 1.
		Assert.Equal((stars[0] / stars[2], stars[1] / stars[2], 1f), (points.starsLines[0].anchorMin.x, points.starsLines[1].anchorMin.x, points.starsLines[2].anchorMin.x));
		(int, int)[] path = GameTests.FindPath(grid, true, 4);
		// One four-slot word, so every counter below moves by exactly one move.
		Assert.True(Player.Drag(path));
		// Three seconds let destruction, refill and HUD updates finish before anything is read.
		Engine.RunSeconds(3f);
		// Moves left is the allowed count minus the single move just played.
		Assert.Equal((m.levelRules.timers_allowedMoves - 1).ToString(), Text("Header/Moves/Dark/Light/Text"));
		Assert.Equal(m.Scores.tilesDestroyed + "/" + m.levelRules.objective_tilesToDestroy, Text("Header/Objectives/0/Title"));
		Assert.Equal(m.Scores.score.ToString(), Text("Header/Points/Text"));
		// Bar fill is the score over the top threshold: 1000 of 4000 gives 0.25, compared to two
		// decimals.
		Assert.Equal(m.Scores.score / stars[2], points.bar.fillAmount, 2);
		Assert.Equal(m.Scores.XploderPercentage_temp, Find("Header/Bonus").GetComponent<Image>().fillAmount, 2);
		Transform word = GameUI.Instance.currentWord;
		// The current-word strip shows one active letter per dragged slot.
		Assert.Equal(path.Length, word.Cast<Transform>().Count(l => l.gameObject.activeSelf));
		Assert.Equal(Color.green, word.GetChild(0).GetChild(0).GetComponent<Image>().color);
		// Level 5 has one objective, so no second to fourth objective row exists.
		Assert.False(Find("Header/Objectives/1") != null || Find("Header/Objectives/2") != null || Find("Header/Objectives/3") != null);
	}

	[Fact]
	public void StartPopup()
	{
		sc_Grid grid = TestGame.Level(5);
		Assert.Equal("LIVELLO 5", Text("GameStart/Popup/Title"));
		Assert.Equal("USA " + MatchManager.Instance.levelRules.objective_tilesToDestroy + " LETTERE", Text("GameStart/Popup/0/Title"));
		// Input stays off while the start popup is shown.
		Assert.False(InputOn(grid));
		Engine.RunSeconds(2.5f);
		Assert.True(InputOn(grid)); // closed by itself after its time
		Assert.Null(Find("GameStart"));

		// Level 20 adds a jelly objective row, and its popup is closed by a click instead of by
		// waiting.
		grid = TestGame.Level(20);
		Assert.Equal("SCOPPIA LE GELATINE", Text("GameStart/Popup/1/Title"));
		Click("GameStart");
		// 0.6 seconds covers the close animation before the popup is gone.
		Engine.RunSeconds(0.6f);
		Assert.Null(Find("GameStart"));
		Assert.True(InputOn(grid));
	}

	// A word on the grid (waiting for the grid to take input), then time for it to settle.
	static void Word(sc_Grid grid, float wait = 2f)
	{
		// Drag returning false means the path could not be played, and the test fails there.
		Assert.True(Player.Drag(GameTests.FindPath(grid, true, 3)));
		Engine.RunSeconds(wait);
	}

	[Fact]
	public void Tutorial()
	{
		sc_Grid grid = TestGame.Level(1);
		TutorialUI tutorial = GameUI.Instance.tutorialUI;
		// Three seconds let the start popup close and the first tutorial message appear.
		Engine.RunSeconds(3f);
		// Index 0 and message 0 with input off: the tutorial is holding the grid.
		Assert.Equal((0, 0, false), (tutorial.currentIndex, tutorial.currentMessage, InputOn(grid)));
		Assert.Equal("Forma parole con le lettere della griglia.", Text("Tutorial/Text"));
		// Settings are opened in the middle of the tutorial to test how input is restored when
		// they close.
		Click("Home Button");
		Engine.RunSeconds(1f);
		Click("Settings/Close");
		Engine.RunSeconds(1.5f);
		Assert.False(InputOn(grid)); // closing settings gives back only the input that opening them took
		Click("Tutorial/Continue");
		Assert.Null(Find("Tutorial/Continue")); // waits for a move
		Word(grid);
		// The move advanced the tutorial to message 2.
		Assert.Equal(2, tutorial.currentMessage);
		// Three Continue clicks step through the explanation to the message that asks for another
		// word.
		for (int i = 0; i < 3; i++) Click("Tutorial/Continue");
		Assert.Equal("Ora forma un'altra parola.", Text("Tutorial/Text"));
		Word(grid);
		// An index of -1 marks the tutorial as finished.
		Assert.Equal(-1, tutorial.currentIndex);
		Assert.Null(Find("Tutorial"));
		Assert.True(InputOn(grid));
		// Completion is saved under T_0, so reloading the scene does not start the tutorial again,
		// as the last lines check.
		Assert.True(BetterPrefs.GetBool("T_0", false));
		Engine.LoadSceneNow("Game");
		Engine.RunSeconds(1f);
		Assert.True(MatchManager.Instance.levelRules.powerup_xploder);
		Assert.Equal(-1, GameUI.Instance.tutorialUI.currentIndex);
	}

	[Fact]
	public void LevelHelp()
	{
		// Level 2, already played, offers no help button.
		TestGame.Level(2, true);
		Assert.Null(Find("GameUI/Help"));
		TestGame.Level(12, true);
		Engine.RunSeconds(3f);
		Click("GameUI/Help");
		// The help opens the tutorial panel in LEVEL_HELP mode, with a video address that carries
		// the level number.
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
		// Collects the text of each logged message so the analytics line for the won game can be
		// checked.
		Application.LogCallback log = (text, stack, type) => logs.Add(text);
		sc_Grid grid = TestGame.Level(3);
		MatchManager m = MatchManager.Instance;
		int coins = Manager.Instance.Coins;
		// Subscribed after the level loads, so only play and end-screen messages are captured; the
		// finally block unhooks it even if a move fails.
		Application.logMessageReceived += log;
		try
		{
			while (!sc_GameReferee.Instance.gameHasEnded) Word(grid, 1f);
			// Twenty seconds cover the end sequence and the end-screen animations.
			Engine.RunSeconds(20f);
		}
		finally { Application.logMessageReceived -= log; }
		// Stars are the number of thresholds the score reaches: a score of 2500 against 1000, 2000
		// and 4000 gives 2.
		int stars = m.levelRules.stars_thresholds.Count(t => m.Scores.score >= t);
		Assert.True(stars > 0);
		Assert.Contains(logs, l => l.StartsWith("Analytics GameWon") && l.Contains("stars=" + stars + ","));
		Assert.Equal("LIVELLO 3", Text("Game End/Top/Level"));
		Assert.Equal(m.Scores.score.ToString(), Text("Center/Back/Scores/Score/Value"));
		Assert.Equal(m.Scores.score.ToString(), Text("Center/Back/Scores/Best/Value"));
		// The reward is 3 coins per star, so 2 stars show +6 and add 6.
		Assert.Equal("+" + 3 * stars + "!", Text("Coins/Back/Value/Text"));
		Assert.Equal(coins + 3 * stars, Manager.Instance.Coins);
		// A star counts as unlocked when its Unlocked child is at full scale.
		Assert.Equal(stars, Enumerable.Range(1, 3).Count(i => Find("Stars/Star" + i + "/Unlocked").transform.localScale == Vector3.one));
		// Level 3's score is stored at index 2; the next level, index 3, opens with a score of 0.
		Assert.Equal((m.Scores.score, 0), (SocialManager.GetScore(2), SocialManager.GetScore(3)));
		Assert.Equal("AVANTI", Text("Center/Continue Button/Text"));
		Click("Center/Continue Button");
		// Continue goes back to Home and records level index 2 as finished.
		Assert.Equal(("Home", 2), (Engine.LoadedScene, Manager.FinishedLevel));
	}

	// Plays words that clear no jelly, bomb or exploder until the level is over (out of moves or a bomb at 0).
	static void PlayOut(sc_Grid grid)
	{
		// The 30-move cap stops the loop if the level never ends. The filter keeps out slots from
		// Jelly_3 up and Bomb or LineXploder tiles.
		for (int i = 0; i < 30 && !sc_GameReferee.Instance.gameHasEnded; i++)
		{
			Assert.True(Player.Drag(GameTests.FindPath(grid, true, 3, p => p.All(s => s.slotType < sc_Slot.SlotType.Jelly_3 && s.Tile.tileType != sc_Tile.TileType.Bomb && s.Tile.tileType != sc_Tile.TileType.LineXploder))));
			Engine.RunSeconds(1.5f);
		}
		// Two more seconds let the game-over panel appear.
		Engine.RunSeconds(2f);
	}

	/// <summary>
	/// Sprite asset names tell which icon a button is showing.
	/// </summary>
	static string Sprite(string path) { return Find(path).GetComponent<Image>().sprite.name; }

	// Level 53 with its bomb one move from 0, played until it explodes.
	static void BombAtOne()
	{
		sc_Grid grid = TestGame.Level(53, true);
		// Only tiles already on the grid get the countdown of 1.
		foreach (sc_Slot s in grid.slots) if (s.Tile != null && s.Tile.tileType == sc_Tile.TileType.Bomb) s.Tile.bombCountDown = 1;
		PlayOut(grid);
	}

	[Fact]
	public void OutOfMovesOrBomb()
	{
		sc_Grid grid = TestGame.Level(21, true);
		MatchManager m = MatchManager.Instance;
		PlayOut(grid);
		Assert.Equal("TI SERVONO ALTRE MOSSE?", Text("Game Over/Back/Title"));
		Assert.False(InputOn(grid)); // the grid behind the panel takes no input
		// The first purchase of extra moves costs 50.
		Assert.Equal("50", Text("Buy Moves Button/Text_Cost"));
		// 49 is one coin short, so the button opens the coins shop instead of buying.
		Manager.Instance.Coins = 49;
		Click("Buy Moves Button");
		Engine.RunSeconds(1f);
		Assert.NotNull(Find("CoinsPanel"));
		Click("CoinsPanel/Close");
		Manager.Instance.Coins = 60;
		Click("Buy Moves Button");
		Engine.RunSeconds(1f);
		// Paying 50 of 60 leaves 10, and allowed moves become the moves used plus 5.
		Assert.Equal((10, m.Scores.totalMoves + 5), (Manager.Instance.Coins, m.levelRules.timers_allowedMoves));
		Assert.Null(Find("Game Over"));
		PlayOut(grid);
		// The second offer in the same level costs 100.
		Assert.Equal("100", Text("Buy Moves Button/Text_Cost"));
		Click("Game Over/Retry Button");
		Engine.Step();
		// After the retry: 4 lives, no moves played, and the retry count back to 0.
		Assert.Equal((4, 0, 0), (Manager.Instance.Lifes, m.Scores.totalMoves, sc_GameReferee.Instance.retryCount));

		// a bomb exploded: giving up shows the objectives (a life), retry, the lives shop when none are left, the map
		BombAtOne();
		// A bomb ending has its own title and no offer to buy moves.
		Assert.Equal("BOMBA ESPLOSA!", Text("Game Over/Back/Title"));
		Assert.Null(Find("Buy Moves Button"));
		Assert.Equal("icona_uscita", Sprite("Home Button/Icon"));
		Click("Home Button");
		Engine.RunSeconds(1.5f);
		Assert.Equal(4, Manager.Instance.Lifes);
		m = MatchManager.Instance;
		// The first objective line shows the score against the one-star threshold.
		Assert.Equal("PUNTI NECESSARI: " + m.Scores.score + "/" + m.levelRules.stars_thresholds[0], Text("ObjectivesDisplay/0/Text"));
		Assert.Equal("SCOPPIA LE GELATINE", Text("ObjectivesDisplay/1/Text"));
		Assert.Equal("obiettivo_fallito", Sprite("ObjectivesDisplay/1/Check/Mark"));
		Assert.Null(Find("ObjectivesDisplay/2"));
		Assert.False(InputOn(GameUI.Instance.grid));
		// The icon switches to the map once the objectives screen is shown.
		Assert.Equal("icona_mappa", Sprite("Home Button/Icon"));
		Click("Game Over_2/Back/Retry Button");
		Engine.Step();
		Assert.Equal((4, 0), (Manager.Instance.Lifes, MatchManager.Instance.Scores.totalMoves));

		BombAtOne();
		// One life left, so the retry uses it up and the lives shop appears.
		Manager.Instance.Lifes = 1;
		Click("Game Over/Back"); // after a bomb the panel itself goes on
		Engine.RunSeconds(1.5f);
		Click("Game Over_2/Back/Retry Button");
		Engine.RunSeconds(1f);
		Assert.Equal(0, Manager.Instance.Lifes);
		Assert.NotNull(Find("LivesPanel"));
		Click("Game Over_2/Back/Map Button");
		Assert.Equal("Home", Engine.LoadedScene);
	}

	[Fact]
	public void PowerUpPopup()
	{
		sc_Grid grid = TestGame.Level(7, true);
		Engine.RunSeconds(3f);
		// Power-ups 1 and 2 are locked at level 7, and clicking a locked one opens no popup.
		Assert.Equal(("lucchetto", "lucchetto"), (Sprite("Buy/1/Button/Icon"), Sprite("Buy/2/Button/Icon")));
		Click("Buy/1/Button");
		Assert.Null(Find("Buy Popup"));
		Click("Buy/0/Button");
		Engine.RunSeconds(1f);
		Assert.Equal(("IL MARTELLO PERMETTE DI ELIMINARE UNA CASELLA A SCELTA.", "50"), (Text("Buy Popup/Back/Text"), Text("Buy Button/Text_Cost")));
		Assert.False(InputOn(grid));
		// 40 is below the hammer's price of 50, so the click opens the coins shop.
		Manager.Instance.Coins = 40;
		Click("Buy Button");
		Engine.RunSeconds(1f);
		Assert.NotNull(Find("CoinsPanel"));
		Click("CoinsPanel/Close");
		Click("Buy Popup/Back/CloseButton");
		Engine.RunSeconds(1f);
		Assert.Null(Find("Buy Popup"));
		Assert.True(InputOn(grid));

		Manager.Instance.Coins = 60;
		Click("Buy/0/Button");
		Engine.RunSeconds(1f);
		Click("Buy Button");
		Engine.RunSeconds(1f);
		// Paying 50 of 60 leaves 10 and arms the hammer press mode.
		Assert.Equal((10, sc_SlotInput.PressMode.Powerup_Hammer), (Manager.Instance.Coins, sc_SlotInput.currentPressMode));
		// A single-slot drag at (2, 2) uses the hammer: it counts as one move and destroys one
		// tile.
		Assert.True(Player.Drag((2, 2)));
		Engine.RunSeconds(2f);
		Assert.Equal((1, 1), (MatchManager.Instance.Scores.totalMoves, MatchManager.Instance.Scores.tilesDestroyed));

		// Unplayed level 7 runs the hammer tutorial, where the first hammer is free.
		grid = TestGame.Level(7);
		TutorialUI tutorial = GameUI.Instance.tutorialUI;
		Engine.RunSeconds(3f);
		Click("Tutorial/Continue");
		Click("Tutorial/Continue");
		Click("Buy/0/Button");
		Engine.RunSeconds(1f);
		Assert.Equal(("GRATIS!", 3), (Text("Buy Button/Text_Cost"), tutorial.currentMessage));
		Click("Buy Button");
		Engine.RunSeconds(1f);
		// The free purchase leaves coins at 100 and moves the tutorial on to message 4.
		Assert.Equal((100, 4), (Manager.Instance.Coins, tutorial.currentMessage));
		Assert.True(Player.Drag((2, 2)));
		Engine.RunSeconds(2f);
		Assert.Equal(-1, tutorial.currentIndex);
	}

	[Fact]
	public void PauseAndSettings()
	{
		sc_Grid grid = TestGame.Level(5);
		Engine.RunSeconds(3f);
		Click("Home Button");
		Engine.RunSeconds(1f);
		// The Home button opens settings and takes input from the grid.
		Assert.False(InputOn(grid));
		Click("Settings/Music");
		Click("Settings/Effects");
		// Both toggles read as off after one click each.
		Assert.False(Manager.Instance.Music || Manager.Instance.Effects);
		Click("Settings/Close");
		Engine.RunSeconds(1.5f);
		Assert.Null(Find("Settings"));
		Assert.True(InputOn(grid));

		Click("Home Button");
		Engine.RunSeconds(1f);
		Click("Settings/Quit");
		Engine.RunSeconds(1.5f);
		Assert.Equal("VUOI USCIRE? PERDERAI UNA VITA.", Text("QuitConfirm/Text"));
		Click("QuitConfirm/No");
		Engine.RunSeconds(1f);
		Assert.True(InputOn(grid));
		Assert.Null(Find("QuitConfirm"));
		Click("Home Button");
		Engine.RunSeconds(1f);
		Click("Settings/Quit");
		Engine.RunSeconds(1.5f);
		Click("QuitConfirm/Yes");
		// Confirming the quit loads Home and leaves 4 lives.
		Assert.Equal(("Home", 4), (Engine.LoadedScene, Manager.Instance.Lifes));
	}

	[Fact]
	public void BackKey()
	{
		sc_Grid grid = TestGame.Level(8, true);
		Engine.RunSeconds(3f);
		// The Escape press is delivered on one frame, then 1.5 seconds let panels animate.
		Action escape = () => { Input.PressKey(KeyCode.Escape); Engine.Step(); Engine.RunSeconds(1.5f); };
		escape();
		Assert.NotNull(Find("Settings"));
		escape();
		Assert.Null(Find("Settings"));
		Assert.True(InputOn(grid));
		Manager.Instance.Coins = 0;
		Click("Buy/0/Button");
		Engine.RunSeconds(1f);
		Click("Buy Button");
		// Escape closes the buy popup, while the coins shop it opened stays on screen.
		escape();
		Assert.Null(Find("Buy Popup"));
		Assert.NotNull(Find("CoinsPanel"));
		escape();
		Assert.Null(Find("CoinsPanel"));
		Assert.True(InputOn(grid));

		// Playing out level 21 reaches the out-of-moves popup.
		PlayOut(TestGame.Level(21, true));
		escape();
		Assert.NotNull(Find("Game Over")); // the moves-over popup stays
		Click("Home Button");
		Engine.RunSeconds(1.5f);
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal("Home", Engine.LoadedScene); // from the objectives screen to the map
	}
}
