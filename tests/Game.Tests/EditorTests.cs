using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EditorTests
{
	// The Editor scene in a new run, after its first second.
	static sc_Grid Editor()
	{
		TestGame.Fresh();
		Engine.LoadSceneNow("Editor");
		Engine.RunSeconds(1f);
		return GameObject.FindGameObjectWithTag("Grid").GetComponent<sc_Grid>();
	}

	static void Space() { Input.PressKey(KeyCode.Space); Engine.Step(); }

	static void Tap(int x, int y, int times = 1) { for (int i = 0; i < times; i++) Assert.True(Player.Drag((x, y))); }

	// Each edit mode's tap, on a level opened in the editor (LoadFromDisk leaves the map frozen: nothing plays while editing).
	[Fact]
	public void EditALevel()
	{
		sc_Grid grid = Editor();
		Assert.Equal("LoadFromDisk: True", EditorScene.Call("LoadFromDisk level_1"));
		Func<int, int, sc_Slot> slot = (x, y) => grid.slots[x, y];
		Assert.Equal("EDITOR: GridShaping", GUI.lastLabel);
		Tap(0, 5);
		Assert.Equal(sc_Slot.SlotType.Hidden, slot(0, 5).slotType);
		Tap(0, 5);
		Assert.Equal(sc_Slot.SlotType.Normal, slot(0, 5).slotType);

		Space();
		Assert.Contains("label: \"EDITOR: SlotType\"", Player.Screen());
		Tap(1, 5, 2);
		Assert.Equal(sc_Slot.SlotType.Jelly_2, slot(1, 5).slotType);

		Space();
		Tap(2, 5, 2);
		Assert.Equal((sc_Tile.TileType.Rock_2, sc_Tile.TileType.Rock_2), (slot(2, 5).spawningType, slot(2, 5).Tile.tileType));

		Space();
		Tap(3, 5);
		Tap(3, 0, 2);
		Assert.Equal((sc_Tile.TileType.Token, sc_Tile.TileType.TokenTarget), (slot(3, 5).Tile.tileType, slot(3, 0).Tile.tileType));

		Space();
		Tap(4, 5, 2);
		Assert.Equal(sc_Tile.TileType.Padlock_unlocked, slot(4, 5).Tile.tileType);

		Space();
		Tap(5, 5, 2);
		Assert.Equal((sc_Tile.TileType.Bomb, 8), (slot(5, 5).Tile.tileType, slot(5, 5).Tile.bombCountDown));

		Space();
		Assert.Equal("EDITOR: Respawners", GUI.lastLabel);
		Tap(2, 0);
		Assert.False(grid.tileRespawners[0, 2].enabled);
		Tap(3, 3); // not on the edge: no respawner there
		Assert.True(grid.tileRespawners[0, 3].enabled);

		Space();
		Assert.Equal("EDITOR: GridShaping", GUI.lastLabel);
	}

	[Fact]
	public void SaveAndLoadALevel()
	{
		Editor();
		string name = "editor-test-" + Guid.NewGuid().ToString("N"), file = Path.Combine(Engine.ProjectRoot, "Assets", "Resources", "Level Data", name + ".txt");
		try
		{
			EditorScene.Call("LoadFromDisk level_1");
			UnityEngine.Object.FindObjectOfType<sc_LevelEditor>().levelRules.token_min = 5; // set in the Inspector
			Assert.Equal("NewMap done", EditorScene.Call("NewMap 4 5"));
			Tap(0, 0);
			Space(); Space();
			Tap(2, 3);
			Assert.Equal("SaveToDisk: True", EditorScene.Call("SaveToDisk " + name + " " + name));
			Assert.True(File.Exists(file));

			sc_Grid grid = Editor();
			Assert.True(new Player(TextWriter.Null).Run("editor LoadFromDisk " + name + "-missing")); // the error is logged, the player goes on
			Assert.Equal("LoadFromDisk: True", EditorScene.Call("LoadFromDisk " + name));
			Assert.Equal((4, 5, sc_Slot.SlotType.Hidden, sc_Tile.TileType.Rock_1), (grid.width, grid.height, grid.slots[0, 0].slotType, grid.slots[2, 3].Tile.tileType));
			sc_LevelEditor editor = UnityEngine.Object.FindObjectOfType<sc_LevelEditor>();
			Assert.Equal((13, 5, new string('0', 20)), (editor.levelRules.timers_allowedMoves, editor.levelRules.token_min, editor.letters_fixedLetters));

			// The loaded level plays: the tiles filled in, the map unfrozen and the editor removed, a word counts.
			foreach (string call in new[] { "ClearTiles", "FillTiles", "UnfreezeMap", "Remove" }) EditorScene.Call(call);
			Engine.RunSeconds(1f);
			Assert.True(Player.Drag(GameTests.FindPath(grid, true)));
			Engine.RunSeconds(3f);
			Assert.Equal(1, MatchManager.Instance.Scores.totalMoves);
		}
		finally { File.Delete(file); }
	}

	// A new 2x2 map played and won with more moves left than slots: the end bonus ends and the won screen comes.
	[Fact]
	public void SmallMapWonWithMovesLeft()
	{
		Editor();
		EditorScene.Call("NewMap 2 2");
		WordsHelper.respawnQueue = "casa".ToList(); // the letters a level's respawn queue would give
		foreach (string call in new[] { "FillTiles", "UnfreezeMap", "Remove" }) EditorScene.Call(call);
		MatchManager.Instance.levelRules.objective_tilesToDestroy = 4; // the rules played: one word wins
		MatchManager.Instance.levelRules.stars_thresholds = new[] { 100f, 200f, 300f };
		Engine.RunSeconds(1f);
		Assert.True(Player.Drag((0, 0), (1, 0), (0, 1), (1, 1)));
		Engine.RunSeconds(25f);
		Assert.Equal(MatchManager.Instance.levelRules.timers_allowedMoves, MatchManager.Instance.Scores.totalMoves);
		Assert.NotNull(Player.FindActive("Game End"));
	}

	[Fact]
	public void ShareAWord()
	{
		sc_Grid grid = TestGame.Level(1, true);
		Assert.Null(Player.FindActive("Share"));
		Assert.True(Player.Drag((0, 0), (1, 0), (2, 0), (3, 0))); // "casa"
		Assert.True(EventSystem.Click(Player.FindActive("Share")));
		Engine.RunSeconds(1f);
		Assert.Equal((Path.Combine(Application.persistentDataPath, "screenshot.jpg"), "Condividi"), (ShareUtilsStandIn.LastFile, ShareUtilsStandIn.LastTitle));
		Assert.True(new FileInfo(ShareUtilsStandIn.LastFile).Length > 0);
		Assert.Equal("casa", VerboomScreenshot.sharedWord);

		// The file can't be written (a folder in its place): the toast tells.
		File.Delete(ShareUtilsStandIn.LastFile);
		Directory.CreateDirectory(ShareUtilsStandIn.LastFile);
		Engine.RunSeconds(2f);
		Assert.True(Player.Drag(GameTests.FindPath(grid, true)));
		Assert.True(EventSystem.Click(Player.FindActive("Share")));
		Engine.RunSeconds(0.5f);
		Assert.Equal("Share fallito", Player.FindActive("Toast").GetComponent<UnityEngine.UI.Text>().text);
	}
}
