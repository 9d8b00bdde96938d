/*
 * Plays levels through the test engine and checks the game's rules: level loading, word moves,
 * gravity under tilt, win conditions, special tiles, the line exploder, power-ups and hints.
 * FindPath is the shared helper, a depth-first search over the grid that returns coordinates for
 * Player.Drag, so several tests build their words from whatever letters the level dealt instead of
 * fixed spots. Each test opens its own level with TestGame.Level and lets time pass with
 * Engine.RunSeconds so removals, falls and refills finish before it reads MatchManager's scores,
 * the grid or the UI. Letters and Row flatten the grid's characters, with '.' for an empty slot,
 * so states before and after a move can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	// A path of adjacent selectable tiles, min to max long, that spells a dictionary word (or, with valid false, not one);
	// a double-letter tile (or the slot "twice") may be used twice.
	internal static (int, int)[] FindPath(sc_Grid grid, bool valid, int min = 3, Func<List<sc_Slot>, bool> want = null, int max = 6, sc_Slot twice = null, bool sure = true)
	{
		// The one list shared by every level of the recursion; on success it holds the path from
		// its starting slot, because nothing is removed on the way back up.
		var path = new List<sc_Slot>();
		Func<sc_Slot, bool> search = null;
		search = slot =>
		{
			// Rejects off-grid neighbours, empty or unselectable slots, and slots already used up
			// to their limit: once, or twice for the "twice" slot or a DoubleLetter tile.
			if (slot == null || slot.Tile == null || !Rules.IsSelectable(slot.Tile) || path.Count(s => s == slot) >= (slot == twice || slot.Tile.tileType == sc_Tile.TileType.DoubleLetter ? 2 : 1)) return false;
			path.Add(slot);
			string word = string.Concat(path.Select(s => s.Tile.Character));
			// The first prefix that is long enough, has the wanted validity and passes want is
			// accepted, so the result is the shortest match along the search order, not the
			// longest.
			if (path.Count >= min && WordValidator.IsValid(word) == valid && (want == null || want(path))) return true;
			// Tries all eight directions as NeighbourDir values 0 to 7, which include diagonals;
			// stepping back onto a slot already in the path is stopped by the use count above.
			if (path.Count < max && Enumerable.Range(0, 8).Any(d => search(slot.GetNeighbour((sc_Slot.NeighbourDir)d)))) return true;
			// Backtracks, so the list is empty again after a failed start and the next starting
			// slot begins clean.
			path.RemoveAt(path.Count - 1);
			return false;
		};
		// Any stops at the first starting slot that succeeds. With sure true a missing path fails
		// the test; with sure false it returns null, so callers can fall back with ??.
		if (!grid.slots.Cast<sc_Slot>().Any(search)) { Assert.False(sure, "no such path"); return null; }
		return path.Select(s => ((int)s.gridCoords.x, (int)s.gridCoords.y)).ToArray();
	}

	/// <summary>
	/// Cast walks the 2D array with y changing fastest, so index i is slot [i / height, i %
	/// height]; with height 6, i = 7 is slot [1, 1].
	/// </summary>
	static string Letters(sc_Grid grid) { return string.Concat(grid.slots.Cast<sc_Slot>().Select(s => s.Tile != null ? s.Tile.Character : '.')); }

	[Theory]
	[InlineData(1)]
	[InlineData(17)]
	[InlineData(20)]
	public void LoadLevelN(int n)
	{
		sc_Grid grid = TestGame.Level(n);
		var level = new GridSaveStruct();
		level.FromJson(Resources.Load<TextAsset>("Level Data/level_" + n).text);
		Assert.Equal((level.width, level.height), (grid.width, grid.height));
		// The grid's letters and what remains to respawn are read as one string: the respawn queue
		// reversed, then the fixed letters. Its first width*height characters go row by row over
		// the grid, and the remainder must equal the live respawn queue.
		string queue = new string(level.respawnQueue.Reverse().ToArray()) + level.fixedLetters;
		for (int x = 0; x < grid.width; x++)
			for (int y = 0; y < grid.height; y++)
			{
				SlotSaveStruct s = level.slots[x * grid.height + y];
				sc_Slot slot = grid.slots[x, y];
				Assert.Equal(s.slotType, slot.slotType);
				if (s.slotType == sc_Slot.SlotType.Hidden) { Assert.Null(slot.Tile); continue; }
				Assert.Equal(s.spawnType, slot.Tile.tileType);
				char c = queue[y * grid.width + x];
				// A '0' leaves that slot's letter free, so only the other characters are checked.
				if (c != '0') Assert.Equal(c, slot.Tile.Character);
			}
		Assert.Equal(queue.Substring(grid.width * grid.height), new string(WordsHelper.respawnQueue.ToArray()));
		Assert.All(level.forbiddenLetters, c => Assert.False(WordsHelper.validChar(c)));
		// A level with a shorter respawners_north array leaves the columns past its end with their
		// respawner enabled.
		for (int i = 0; i < grid.width; i++) Assert.Equal(i >= level.respawners_north.Length || level.respawners_north[i], grid.tileRespawners[0, i].enabled);
		MatchManager.LevelRules rules = MatchManager.Instance.levelRules;
		Assert.Equal(level.levelRules.timers_allowedMoves, rules.timers_allowedMoves);
		Assert.Equal(level.levelRules.objective_tilesToDestroy, rules.objective_tilesToDestroy);
		Assert.Equal(level.levelRules.objective_jelliesToDestroy, rules.objective_jelliesToDestroy);
		Assert.Equal(level.levelRules.stars_thresholds, rules.stars_thresholds);
		Assert.True(rules.stars_thresholds[0] > 0 && rules.stars_thresholds[0] < rules.stars_thresholds[1]);
	}

	[Fact]
	public void MakeAWord()
	{
		sc_Grid grid = TestGame.Level(5);
		string before = Letters(grid);
		// A non-word is rejected: no tile changes, no move counts and the score stays 0.
		Assert.True(Player.Drag(FindPath(grid, false)));
		Engine.RunSeconds(2f);
		Assert.Equal(before, Letters(grid));
		Assert.Equal(0, MatchManager.Instance.Scores.totalMoves);
		Assert.Equal(0, MatchManager.Instance.Scores.score);

		// Gives the first neighbour of the path's last slot that is not in the path yet, or null.
		Func<List<sc_Slot>, sc_Slot> free = p => Enumerable.Range(0, 8).Select(d => p[p.Count - 1].GetNeighbour((sc_Slot.NeighbourDir)d)).FirstOrDefault(n => n != null && !p.Contains(n));
		(int, int)[] path = FindPath(grid, true, 3, p => free(p) != null);
		sc_Slot detour = free(path.Select(c => grid.slots[c.Item1, c.Item2]).ToList());
		// The drag goes out to the detour and back to the last tile; only the word's own tiles may
		// count, which the tile count below checks.
		Assert.True(Player.Drag(path.Concat(new[] { ((int)detour.gridCoords.x, (int)detour.gridCoords.y), path[path.Length - 1] }).ToArray())); // backing onto the previous tile drops the detour
		Engine.RunSeconds(3f);
		Assert.Equal(1, MatchManager.Instance.Scores.totalMoves);
		Assert.Equal(path.Length, MatchManager.Instance.Scores.tilesDestroyed);
		// The score is linear in letters: a 4-letter word gives 4 times TILE_DESTROY_BASE_SCORE.
		Assert.Equal(path.Length * sc_Tile.TILE_DESTROY_BASE_SCORE, MatchManager.Instance.Scores.score);
		Assert.Equal(Manager.Instance.themesBackgrounds[0], grid.slots[path[0].Item1, path[0].Item2].transform.Find("Particle System").GetComponent<ParticleSystem>().startColor); // the theme's colour
		Assert.Equal(sc_Grid.Status.Active, grid.currentStatus);
		// Only playable slots must be refilled; letters of non-playable slots are left out by
		// mapping each index back to its slot as in Letters.
		Assert.DoesNotContain('.', Letters(grid).Where((c, i) => grid.slots[i / grid.height, i % grid.height].IsPlayable));
	}

	static string Row(sc_Grid grid, int y) { return string.Concat(Enumerable.Range(0, grid.width).Select(x => grid.slots[x, y].Tile != null ? grid.slots[x, y].Tile.Character : '.')); }

	[Fact]
	public void TiltTurnsGravity()
	{
		sc_Grid grid = TestGame.Level(1, true);
		Input.SetDeviceOrientation(DeviceOrientation.LandscapeRight);
		// Drags the six tiles of row 0 with the device turned to LandscapeRight, which the grid
		// follows as West.
		Assert.True(Player.Drag(Enumerable.Range(0, 6).Select(x => (x, 0)).ToArray()));
		Engine.RunSeconds(3f);
		Assert.Equal(sc_Grid.GridOrientation.West, grid.currentOrientation);
		Assert.Equal(6, MatchManager.Instance.Scores.tilesDestroyed);
		Assert.DoesNotContain('.', Row(grid, 0));
		Input.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
		Assert.True(Player.Drag((0, 1), (1, 1), (2, 1), (3, 1)));
		Engine.RunSeconds(3f);
		Assert.Equal(sc_Grid.GridOrientation.East, grid.currentOrientation);
		// After the turn to East the refill leaves row 1 starting with "ma", which fixes the
		// direction the remaining letters moved.
		Assert.StartsWith("ma", Row(grid, 1));
	}

	[Fact]
	public void WinRunsTheEndBonus()
	{
		sc_Grid grid = TestGame.Level(3);
		MatchManager m = MatchManager.Instance;
		while (m.Scores.tilesDestroyed < m.levelRules.objective_tilesToDestroy)
		{
			// Words of at least 5 letters reach the tile objective in fewer moves.
			Assert.True(Player.Drag(FindPath(grid, true, 5)));
			Engine.RunSeconds(1f);
		}
		int moves = m.Scores.totalMoves, tiles = m.Scores.tilesDestroyed;
		Engine.RunSeconds(15f);
		Assert.True(sc_GameReferee.Instance.gameHasEnded);
		// The end bonus uses up every remaining move, one at a time.
		Assert.Equal(m.levelRules.timers_allowedMoves, m.Scores.totalMoves);
		// Each of the moves left destroys at least one tile, so the count grows by at least
		// allowedMoves minus the moves played.
		Assert.True(m.Scores.tilesDestroyed >= tiles + m.levelRules.timers_allowedMoves - moves);
		Assert.True(GameUI.Instance.finalAvatarAnimation.gameObject.activeSelf);
		Assert.False(GameUI.Instance.gameObject.activeSelf); // the won screen comes once the avatar's Animator reached "Finished"
	}

	// Level 4: words with the hidden sentence's letters still missing (any word while none is on the grid), until each
	// is found: the level is won.
	[Fact]
	public void SentenceLevelWon()
	{
		sc_Grid grid = TestGame.Level(4, true);
		MatchManager m = MatchManager.Instance;
		// True for a slot whose letter is one of the sentence's positions still marked '0' in
		// sentenceFound.
		Func<sc_Slot, bool> missing = s => m.levelRules.objective_sentenceToFind.Where((c, i) => m.Scores.sentenceFound[i] == '0').Contains(s.Tile.Character);
		while (m.Scores.sentenceFound.Contains('0') && !sc_GameReferee.Instance.gameHasEnded)
		{
			// Prefers a word with a missing letter (sure false, so null when there is none) and
			// otherwise plays any word, to change the grid's letters.
			Assert.True(Player.Drag(FindPath(grid, true, 3, p => p.Any(missing), 6, null, false) ?? FindPath(grid, true)));
			Engine.RunSeconds(1f);
		}
		Assert.Equal("ciao_mondo", new string(m.Scores.sentenceFound));
		Engine.RunSeconds(15f);
		Assert.NotNull(Player.FindActive("Game End")); // the won screen
	}

	// Level 12: words through the tiles under the token (or beside them, while none is under it), until it falls next
	// to its door and into it: the level is won.
	[Fact]
	public void TokenLevelWon()
	{
		sc_Grid grid = TestGame.Level(12, true);
		sc_Tile token = grid.slots.Cast<sc_Slot>().First(s => s.Tile.tileType == sc_Tile.TileType.Token).Tile;
		sc_Slot door = grid.slots.Cast<sc_Slot>().First(s => s.Tile.tileType == sc_Tile.TileType.TokenTarget);
		// Looks for words with a slot below the token, in its column when d is 0 or within one
		// column when d is 1; only the wider search may fail the test.
		Func<int, (int, int)[]> under = d => FindPath(grid, true, 3, p => p.Any(s => Math.Abs(s.gridCoords.x - token.Slot.gridCoords.x) <= d && s.gridCoords.y > token.Slot.gridCoords.y), 6, null, d > 0);
		// Stops one row above the door; the 15 s after the loop let the token drop into it.
		while (token.Slot.gridCoords.y < door.gridCoords.y - 1 && !sc_GameReferee.Instance.gameHasEnded)
		{
			Assert.True(Player.Drag(under(0) ?? under(1)));
			Engine.RunSeconds(2f);
		}
		Engine.RunSeconds(15f);
		Assert.Equal(door, token.Slot);
		Assert.NotNull(Player.FindActive("Game End")); // the won screen
	}

	/// <summary>
	/// The four orthogonal directions; rocks are hit only by a word's side neighbours, not diagonal
	/// ones.
	/// </summary>
	static sc_Slot.NeighbourDir[] Sides = { sc_Slot.NeighbourDir.N, sc_Slot.NeighbourDir.E, sc_Slot.NeighbourDir.S, sc_Slot.NeighbourDir.W };

	[Fact]
	public void SpecialTiles()
	{
		sc_Grid grid = TestGame.Level(53);
		List<sc_Slot> slots = grid.slots.Cast<sc_Slot>().ToList(), word = null;
		Func<List<sc_Slot>, IEnumerable<sc_Slot>> rocksBeside = p => p.SelectMany(s => Sides.Select(d => s.GetNeighbour(d))).Where(n => n != null && n.Tile != null && n.Tile.isRock).Distinct();
		(int, int)[] path = FindPath(grid, true, 3, p => p.Any(s => s.slotType >= sc_Slot.SlotType.Jelly_3) && rocksBeside(p).Any() && !p.Any(s => s.Tile.tileType == sc_Tile.TileType.Bomb));
		word = path.Select(c => grid.slots[c.Item1, c.Item2]).ToList();
		var rocks = rocksBeside(word).ToDictionary(s => s, s => s.Tile.tileType);
		var jellies = word.Where(s => s.slotType >= sc_Slot.SlotType.Jelly_3).ToDictionary(s => s, s => s.slotType);
		// Keyed by tile, since refills move tiles between slots; the check below skips removed
		// tiles through the null and alive tests.
		var tiles = slots.Where(s => s.Tile != null).ToDictionary(s => s.Tile, s => (s.Tile.tileType, s.Tile.bombCountDown));
		Assert.True(Player.Drag(path));
		Engine.RunSeconds(3f);
		// A Rock_1 beside the word is broken; any other rock moves to the next TileType value.
		foreach (var r in rocks) Assert.True(r.Value == sc_Tile.TileType.Rock_1 ? !r.Key.Tile.isRock : r.Key.Tile.tileType == r.Value + 1);
		// Jellies under the word step to the next SlotType value, and Jelly_1 ends as Normal.
		foreach (var j in jellies) Assert.Equal(j.Value == sc_Slot.SlotType.Jelly_1 ? sc_Slot.SlotType.Normal : j.Value + 1, j.Key.slotType);
		Assert.Equal(jellies.Count, MatchManager.Instance.Scores.tilesDestroyed_jelly);
		foreach (var t in tiles.Where(t => t.Key != null && t.Key.alive))
			if (t.Value.tileType == sc_Tile.TileType.Bomb) Assert.Equal(t.Value.bombCountDown - 1, t.Key.bombCountDown);
			else if (t.Value.tileType == sc_Tile.TileType.Padlock_locked) Assert.Equal(sc_Tile.TileType.Padlock_unlocked, t.Key.tileType);
			else if (t.Value.tileType == sc_Tile.TileType.Padlock_unlocked) Assert.Equal(sc_Tile.TileType.Padlock_locked, t.Key.tileType);
		Assert.Contains(tiles, t => t.Value.tileType == sc_Tile.TileType.Bomb);
		Assert.All(slots.Where(s => !s.IsPlayable), s => Assert.Null(s.Tile));
	}

	/// <summary>
	/// Yields the slots beyond from in direction d until the edge, without from itself.
	/// </summary>
	static IEnumerable<sc_Slot> Walk(sc_Slot from, sc_Slot.NeighbourDir d) { for (sc_Slot s = from.GetNeighbour(d); s != null; s = s.GetNeighbour(d)) yield return s; }

	[Fact]
	public void LineExploderAfterTenLetters()
	{
		sc_Grid grid = TestGame.Level(5);
		MatchManager m = MatchManager.Instance;
		(int x, int y) last = (0, 0);
		while (m.Scores.tilesDestroyed < 10)
		{
			(int, int)[] path = FindPath(grid, true, 4);
			// The tile at the end of the last word is where the exploder appears, so its
			// coordinates are kept.
			last = path[path.Length - 1];
			Assert.True(Player.Drag(path));
			Engine.RunSeconds(2f);
		}
		Assert.Equal(0f, m.Scores.XploderPercentage);
		Assert.Equal(sc_Tile.TileType.LineXploder, grid.slots[last.x, last.y].Tile.tileType);
		sc_Tile xploder = grid.slots[last.x, last.y].Tile;
		(int, int)[] word = null;
		// Up to five tries to find a word through the exploder, 2 letters being enough; each
		// failure plays a 3-letter word elsewhere to change the letters around it.
		for (int i = 0; i < 5 && (word = FindPath(grid, true, 2, p => p.Contains(xploder.Slot), 6, null, false)) == null; i++)
		{
			Assert.True(Player.Drag(FindPath(grid, true, 3, p => !p.Contains(xploder.Slot), 3)));
			Engine.RunSeconds(2f);
		}
		// Taken before the move: the tiles on the whole row or column of the exploder, on both
		// sides.
		List<sc_Tile> line = new[] { xploder.xploderDir, sc_Slot.GetOppositeDirection(xploder.xploderDir) }.SelectMany(d => Walk(xploder.Slot, d)).Select(n => n.Tile).ToList();
		Assert.True(Player.Drag(word));
		Engine.RunSeconds(3f);
		Assert.All(line.Append(xploder), t => Assert.False(t.alive));
		Assert.DoesNotContain(grid.slots.Cast<sc_Slot>(), s => s.Tile == null);
	}

	[Fact]
	public void PowerUps()
	{
		sc_Grid grid = TestGame.Level(5);
		MatchManager m = MatchManager.Instance;
		sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.PowerUp_Bomb; // as the power-up popup leaves it once bought
		Assert.True(Player.Drag((2, 2)));
		Engine.RunSeconds(2f);
		// The bomb power-up tap counts as a move and destroys 9 tiles.
		Assert.Equal((1, 9), (m.Scores.totalMoves, m.Scores.tilesDestroyed));
		// The first slot through which a word of at most 4 letters exists when that slot may be
		// used twice.
		sc_Slot twice = grid.slots.Cast<sc_Slot>().First(d => FindPath(grid, true, 3, p => p.Count(s => s == d) == 2, 4, d, false) != null);
		sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.PowerUp_X2;
		Assert.True(Player.Drag(((int)twice.gridCoords.x, (int)twice.gridCoords.y)));
		Engine.RunSeconds(1f);
		Assert.Equal(sc_Tile.TileType.DoubleLetter, twice.Tile.tileType);
		// Making the letter double spends no move and sets the press mode back to Normal.
		Assert.Equal((1, sc_SlotInput.PressMode.Normal), (m.Scores.totalMoves, sc_SlotInput.currentPressMode));
		(int, int)[] word = FindPath(grid, true, 3, p => p.Count(s => s == twice) == 2, 4);
		Assert.True(Player.Drag(word));
		Engine.RunSeconds(2f);
		// A word using the double tile twice destroys one tile fewer than its length: a 4-letter
		// word adds 3, giving 12.
		Assert.Equal((2, 9 + word.Length - 1), (m.Scores.totalMoves, m.Scores.tilesDestroyed));
	}

	[Fact]
	public void HintAndReshuffle()
	{
		sc_Grid grid = TestGame.Level(5);
		Engine.RunSeconds(7f);
		// A hinted tile bounces with speed 11, so these are the hint's tiles.
		List<sc_Tile> hinted = grid.slots.Cast<sc_Slot>().Select(s => s.Tile).Where(t => t.GetComponent<BouncyScale>().speed == 11f).ToList();
		Assert.True(hinted.Count >= 2);
		// With every letter 'z' no word is left, which must start a reshuffle that changes some
		// letter within 10 s.
		foreach (sc_Slot s in grid.slots) s.Tile.Character = 'z'; // no word left on the grid
		Engine.RunSeconds(10f);
		Assert.Contains(grid.slots.Cast<sc_Slot>(), s => s.Tile.Character != 'z');
	}
}
