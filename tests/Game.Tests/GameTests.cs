using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	// The Game scene at level n, built by the player's own builder, in a new run with its own saved data.
	static sc_Grid Play(int level)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		Input.SetDeviceOrientation(DeviceOrientation.Portrait);
		Scenes.Register();
		Scenes.Persistent();
		MatchManager.Instance.levelNumber = level - 1;
		Engine.LoadSceneNow("Game");
		Engine.RunSeconds(1f);
		return GameObject.FindGameObjectWithTag("Grid").GetComponent<sc_Grid>();
	}

	// A path of adjacent selectable tiles, 3 to 5 long, that spells a dictionary word (or, with valid false, not one).
	static (int, int)[] FindPath(sc_Grid grid, bool valid)
	{
		var path = new List<sc_Slot>();
		Func<sc_Slot, bool> search = null;
		search = slot =>
		{
			if (slot == null || slot.Tile == null || !Rules.IsSelectable(slot.Tile) || path.Contains(slot)) return false;
			path.Add(slot);
			string word = string.Concat(path.Select(s => s.Tile.Character));
			if (path.Count >= 3 && WordValidator.IsValid(word) == valid) return true;
			if (path.Count < 5 && Enumerable.Range(0, 8).Any(d => search(slot.GetNeighbour((sc_Slot.NeighbourDir)d)))) return true;
			path.RemoveAt(path.Count - 1);
			return false;
		};
		Assert.Contains(grid.slots.Cast<sc_Slot>(), new Predicate<sc_Slot>(search));
		return path.Select(s => ((int)s.gridCoords.x, (int)s.gridCoords.y)).ToArray();
	}

	static string Letters(sc_Grid grid) { return string.Concat(grid.slots.Cast<sc_Slot>().Select(s => s.Tile != null ? s.Tile.Character : '.')); }

	[Fact]
	public void LoadLevelN()
	{
		sc_Grid grid = Play(3);
		var level = new GridSaveStruct();
		level.FromJson(Resources.Load<TextAsset>("Level Data/level_3").text);
		Assert.Equal((level.width, level.height), (grid.width, grid.height));
		string queue = new string(level.respawnQueue.Reverse().ToArray()) + level.fixedLetters;
		for (int x = 0; x < grid.width; x++)
			for (int y = 0; y < grid.height; y++)
			{
				SlotSaveStruct s = level.slots[x * grid.height + y];
				sc_Slot slot = grid.slots[x, y];
				Assert.Equal(s.slotType, slot.slotType);
				if (s.slotType == sc_Slot.SlotType.Hidden) { Assert.Null(slot.Tile); continue; }
				Assert.Equal(s.spawnType, slot.Tile.tileType);
				char c = y * grid.width + x < queue.Length ? queue[y * grid.width + x] : '0';
				if (c != '0') Assert.Equal(c, slot.Tile.Character);
			}
		Assert.Equal(queue.Substring(Math.Min(queue.Length, grid.width * grid.height)), new string(WordsHelper.respawnQueue.ToArray()));
		for (int i = 0; i < level.respawners_north.Length && i < grid.width; i++) Assert.Equal(level.respawners_north[i], grid.tileRespawners[0, i].enabled);
		MatchManager.LevelRules rules = MatchManager.Instance.levelRules;
		Assert.Equal(level.levelRules.timers_allowedMoves, rules.timers_allowedMoves);
		Assert.Equal(level.levelRules.objective_tilesToDestroy, rules.objective_tilesToDestroy);
		Assert.Equal(level.levelRules.objective_sentenceToFind, rules.objective_sentenceToFind);
		Assert.Equal(level.levelRules.stars_thresholds, rules.stars_thresholds);
		Assert.True(rules.stars_thresholds[0] > 0 && rules.stars_thresholds[0] < rules.stars_thresholds[1]);
	}

	[Fact]
	public void MakeAWord()
	{
		sc_Grid grid = Play(5);
		string before = Letters(grid);
		Assert.True(Player.Drag(FindPath(grid, false)));
		Engine.RunSeconds(2f);
		Assert.Equal(before, Letters(grid));
		Assert.Equal(0, MatchManager.Instance.Scores.totalMoves);
		Assert.Equal(0, MatchManager.Instance.Scores.score);

		(int, int)[] path = FindPath(grid, true);
		Assert.True(Player.Drag(path));
		Engine.RunSeconds(3f);
		Assert.Equal(1, MatchManager.Instance.Scores.totalMoves);
		Assert.Equal(path.Length, MatchManager.Instance.Scores.tilesDestroyed);
		Assert.Equal(path.Length * sc_Tile.TILE_DESTROY_BASE_SCORE, MatchManager.Instance.Scores.score);
		Assert.Equal(sc_Grid.Status.Active, grid.currentStatus);
		Assert.DoesNotContain('.', Letters(grid).Where((c, i) => grid.slots[i / grid.height, i % grid.height].IsPlayable));
	}
}
