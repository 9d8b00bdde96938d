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
}
