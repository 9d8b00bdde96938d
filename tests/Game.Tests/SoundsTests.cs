using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SoundsTests
{
	static void Click(string path) { Assert.True(EventSystem.Click(Player.FindActive(path)), "click " + path); Engine.RunSeconds(1f); }

	// Level 1 in the player's Game scene: the music, the start popup and a valid and an invalid word are heard by
	// the names the code plays; the music follows its toggle; with the effects off nothing more is heard.
	[Fact]
	public void HeardInLevel()
	{
		var heard = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("audio: ")) heard.Add(text.Substring(7)); };
		Application.logMessageReceived += log;
		try
		{
			sc_Grid grid = TestGame.Level(1, true);
			Engine.RunSeconds(3f);
			Assert.Equal(new[] { "plays Music", "plays popup_in", "plays popup_out" }, heard);
			foreach (bool valid in new[] { true, false })
			{
				heard.Clear();
				(int, int)[] path = GameTests.FindPath(grid, valid);
				Assert.True(Player.Drag(path));
				Engine.RunSeconds(2f);
				Assert.Equal(path.Select((p, i) => "plays tile_pop_" + (i + 1)).Append(valid ? "plays word_correct" : "plays wrong_word"), heard);
			}
			heard.Clear();
			foreach (string button in new[] { "Home Button", "Settings/Music", "Settings/Music", "Settings/Effects", "Settings/Close" }) Click(button);
			Assert.Equal(new[] { "plays popup_in", "stops Music", "plays Music" }, heard);
			heard.Clear();
			Assert.True(Player.Drag(GameTests.FindPath(grid, true)));
			Engine.RunSeconds(2f);
			Assert.Empty(heard);
		}
		finally { Application.logMessageReceived -= log; }
	}
}
