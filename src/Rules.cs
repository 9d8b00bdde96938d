/*
 * Stateless board rules: whether a tile may fall straight or diagonally into a slot, whether it
 * may be selected, whether a token touches its target, and whether a level is won or lost. Fall
 * checks read slot occupancy, reservations and respawn queues, win and lose checks compare level
 * objectives with the match manager's scores, and GetLevelRules loads a level's rules from the
 * download cache or bundled resources.
 */
using UnityEngine;

public static class Rules
{
	public const int TILES_TO_DESTROY_BEFORE_XPLODER = 10;
	public const int BONUS_POINTS_FOR_EACH_MOVE_LEFT = 100;
	
	/// <summary>
	/// Verifica se la pedina passata in input può scendere in giù
	/// </summary>
	/// <param name="toSlot">Lo slot in basso rispetto al tile in input</param>
	/// <returns>true se il tile può cadere</returns>
	public static bool CanFallDown(sc_Tile tile, sc_Slot toSlot )
	{
		if (tile.Slot == null  || toSlot == null)
			return false;

		// Rock and token-target tiles are fixed in place and never fall.
		if (tile.tileType == sc_Tile.TileType.Rock_1 || tile.tileType == sc_Tile.TileType.Rock_2 || 
		    tile.tileType == sc_Tile.TileType.Rock_3 || tile.tileType == sc_Tile.TileType.TokenTarget)
			return false;

		if (tile.verticalFallAllowed && toSlot != null && toSlot.isEmpty) 
		{
			// A reservation made by another tile blocks the slot, while one made for this same
			// tile still lets it fall.
			if (toSlot.reservedFor == null || toSlot.reservedFor == tile)
			{
				if (toSlot.IsPlayable)
				{
					return true;
				} 
				else if (toSlot.slotType == sc_Slot.SlotType.TemporaryUnhidden)
				{
					// A non-playable TemporaryUnhidden slot is passed through by checking the slot
					// beneath it, recursing until a playable slot or a blocking case is reached.
					return CanFallDown(tile, toSlot.GetFloorSlot());
				}
			}
		}

		return false;
	}

	
	/// <summary>
	/// Check diagonal fall
	/// </summary>
	public static bool CanFallDownDiagonally(sc_Tile tile, sc_Slot toSlot)
	{
		if (tile.Slot.GetCeilingSlot() != null || tile.Slot.GetCeilingSlot() == null)
		{
			if (tile.tileType == sc_Tile.TileType.Rock_1 || tile.tileType == sc_Tile.TileType.Rock_2 || 
			    tile.tileType == sc_Tile.TileType.Rock_3 || tile.tileType == sc_Tile.TileType.TokenTarget)
				return false;

			// Only the two lower diagonal neighbours are valid targets; left records which one
			// toSlot is, and any other slot is refused.
			bool left = true;
			if(toSlot == tile.Slot.GetFloorSlot_left()){
				left = true;
			} else if(toSlot == tile.Slot.GetFloorSlot_right()){
				left = false;
			} else {
				return false;
			}

			sc_Slot fs = left ? tile.Slot.GetFloorSlot_left() : tile.Slot.GetFloorSlot_right();
			bool canFall = false;

			// A target slot that exploded fewer than 24 frames ago refuses diagonal falls.
			if (fs != null && fs.framesSinceLastExplode < 24)
				return false;

			if (toSlot != null)
			{
				// The respawner column follows grid orientation: the x coordinate for North or
				// South, the y coordinate otherwise. While that column still has tiles queued to
				// spawn, no diagonal fall into it is allowed.
				int x = toSlot.parentGrid.currentOrientation == sc_Grid.GridOrientation.North || toSlot.parentGrid.currentOrientation == sc_Grid.GridOrientation.South ? (int)toSlot.gridCoords.x : (int)toSlot.gridCoords.y;

				if (toSlot.parentGrid.tileRespawners[(int)toSlot.parentGrid.currentOrientation, x].TilesToSpawn > 0)
				{
					return false;
				}
			}

			if (fs != null && fs.isEmpty )
			{
				if (fs.reservedFor == null || fs.reservedFor == tile)
				{
					// The side neighbour on the same side must exist, be empty or hold a rock, and
					// be unreserved; otherwise canFall stays false.
					if (left && tile.Slot.GetSideSlot_left() != null)
					{
						if (tile.Slot.GetSideSlot_left().isEmpty || tile.Slot.GetSideSlot_left().Tile.isRock)
						{
							if (tile.Slot.GetSideSlot_left().reservedFor == null)
								canFall = true;
						}
					}
					else if (!left && tile.Slot.GetSideSlot_right() != null)
					{
						if (tile.Slot.GetSideSlot_right().isEmpty || tile.Slot.GetSideSlot_right().Tile.isRock)
						{
							if (tile.Slot.GetSideSlot_right().reservedFor == null)
								canFall = true;
						}
					}
				}
			}

			if (fs != null)
			{
				// Any reserved slot anywhere below the target in its column cancels the fall.
				for(sc_Slot s = fs.GetFloorSlot(); s != null; s = s.GetFloorSlot())
				{
					if (s.reservedFor != null)
						canFall = false;
				}
			}

			return canFall && fs.IsPlayable;
		}
		return false;
	}

	/// <summary>
	/// Verifica se il tile in input può essere selezionato. Alcuni tile, come la padlock o la pietra non possono esserlo!
	/// </summary>
	/// <param name="tile"></param>
	/// <returns>true se il tile può essere selezionato</returns>
	public static bool IsSelectable(sc_Tile tile)
	{
		// Only these five tile types can be selected; every other type, rocks included, returns
		// false.
		if (tile.tileType == sc_Tile.TileType.Normal || tile.tileType == sc_Tile.TileType.LineXploder || tile.tileType == sc_Tile.TileType.Padlock_unlocked || tile.tileType == sc_Tile.TileType.Bomb || 
		    tile.tileType == sc_Tile.TileType.DoubleLetter)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Verifica se il token è arrivato alla meta
	/// </summary>
	/// <param name="tile">Il tile in input che corrisponde al token</param>
	/// <param name="targetTile">Lo slot di arrivo, in caso di risposta positiva, null altrimenti</param>
	/// <returns>true se è arrivato alla meta - aggiorna targetTile se true</returns>
	public static bool TockenIsArrived(sc_Tile tile, out sc_Slot targetTile)
	{
		targetTile = null;
		// Only Token tiles are checked. Neighbours are tested in N, E, W, S order and each match
		// overwrites the previous one, so when several targets touch the token the last one found
		// is returned.
		if (tile.tileType == sc_Tile.TileType.Token)
		{
			sc_Slot t = tile.Slot.GetNeighbour(sc_Slot.NeighbourDir.N);
			if (t != null) {
				if (!t.isEmpty && t.Tile.tileType == sc_Tile.TileType.TokenTarget)
				{
					targetTile = t;
				}
			}
			
			t = tile.Slot.GetNeighbour(sc_Slot.NeighbourDir.E);
			if (t != null) {
				if (!t.isEmpty && t.Tile.tileType == sc_Tile.TileType.TokenTarget)
				{
					targetTile = t;
				}
			}
			
			t = tile.Slot.GetNeighbour(sc_Slot.NeighbourDir.W);
			if (t != null) {
				if (!t.isEmpty && t.Tile.tileType == sc_Tile.TileType.TokenTarget)
				{
					targetTile = t;
				}
			}
			
			t = tile.Slot.GetNeighbour(sc_Slot.NeighbourDir.S);
			if (t != null) {
				if (!t.isEmpty && t.Tile.tileType == sc_Tile.TileType.TokenTarget)
				{
					targetTile = t;
				}
			}
		}

		if (targetTile != null)
		{
			return true;
		}

		return false;
	}

	public static bool CheckWinCondition_tilesDetroyed(MatchManager matchManagerInstance)
	{
		if (matchManagerInstance == null)
			return false;
		
		// An objective of zero means the level does not use it, so it never counts as met; the
		// jelly check follows the same rule.
		if (matchManagerInstance.levelRules.objective_tilesToDestroy == 0)
			return false;


		if (matchManagerInstance.levelRules.objective_tilesToDestroy <= matchManagerInstance.Scores.tilesDestroyed)
		{
			return true;
		}
			
		
			
		return false;
	}

	public static bool CheckWinCondition_jelliesDetroyed(MatchManager matchManagerInstance)
	{
		if (matchManagerInstance == null)
			return false;

		if (matchManagerInstance.levelRules.objective_jelliesToDestroy == 0)
			return false;


		if (matchManagerInstance.levelRules.objective_jelliesToDestroy <= matchManagerInstance.Scores.tilesDestroyed_jelly)
		{
			return true;
		}

		return false;
	}
		
	public static bool CheckWinCondition_sentenceFound(MatchManager matchManagerInstance)
	{
		if (matchManagerInstance == null)
			return false;


		if (matchManagerInstance.levelRules.objective_sentenceToFind == null || matchManagerInstance.levelRules.objective_sentenceToFind.Length == 0)
			return false;

		// Any '0' character in sentenceFound means the sentence is not complete; a string
		// containing no '0' counts as found.
		for (int i = 0; i < matchManagerInstance.Scores.sentenceFound.Length; i++)
		{
			if (matchManagerInstance.Scores.sentenceFound[i] == '0')
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	public static bool CheckWinCondition_tokenToGoal(sc_Tile token, sc_Slot goalSlot)
	{
		if (token == null || goalSlot == null)
			return false;
		
		
		// Met only when the token occupies the goal slot itself; being next to it is not enough.
		if (token.Slot == goalSlot)
		{
			return true;
		}
		
		return false;				
	}

	public static bool CheckLoseCondition_noMoreMoves(MatchManager matchManagerInstance)
	{
		if (matchManagerInstance == null)
			return false;

		// Example: with 20 allowed moves the level is lost once totalMoves reaches 20, so the 20th
		// move is the last one played.
		if (matchManagerInstance.Scores.totalMoves >= matchManagerInstance.levelRules.timers_allowedMoves)
		{
			return true;
		}
		return false;
	}


	public static bool CheckLoseCondition_bombExploded(MatchManager matchManagerInstance)
	{
		if (matchManagerInstance == null)
			return false;
		
		
		if (matchManagerInstance.Scores.badBombsExploded >= 1)
		{
			return true;
		}
		return false;
	}


	
	public static MatchManager.LevelRules? GetLevelRules(int level)
	{
		// A downloaded copy takes priority; the bundled resource, named one-based so level 0 loads
		// level_1, is used only when the cache returns an empty string. Null means neither source
		// exists.
		string levelData = LevelLoader.CheckDownloadedLevel(level);
		if (string.IsNullOrEmpty(levelData))
		{
			TextAsset textAsset = Resources.Load<TextAsset>("Level Data/level_" + (level + 1));
			if (textAsset == null)
				return null;

			GridSaveStruct data = new GridSaveStruct();
			data.FromJson(textAsset.text) ;
		
			return data.levelRules;
		}
		else
		{
			GridSaveStruct data = new GridSaveStruct();
			data.FromJson(levelData) ;

			return data.levelRules;
		}
		
		
	}
}
