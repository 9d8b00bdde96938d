/*
 * Holds the word being spelled as static state kept in step with sc_SlotInput's selected slots,
 * moving a temporary xploder percentage by one step per letter and, when the word is consumed,
 * exploding the selected tiles in a staggered chain and committing or resetting that percentage.
 */
using UnityEngine;
using System.Collections.Generic;

public static class WordBuffer
{
	public static sc_Slot.NeighbourDir lastWordInputDirection;
	public static float CHAIN_DESTROY_DELAY = 0.02f;
	
	public static string currentWord = string.Empty;

	public static void AddCharacter(char c)
	{
		if (sc_SlotInput.selectedSlots.Count >= 2)
		{
			// The direction runs from the second-to-last to the last selected slot, so the slot
			// for this character must already be selected when this is called.
			lastWordInputDirection = sc_SlotInput.selectedSlots[sc_SlotInput.selectedSlots.Count - 2].GetDirectionTo(sc_SlotInput.selectedSlots[sc_SlotInput.selectedSlots.Count - 1]);
		}
		
		// Each letter adds 0.1, so a five-letter word raises the temporary value by 0.5; Backspace
		// takes one step back and Clear restores the committed value.
		if (MatchManager.Instance != null && MatchManager.Instance.levelRules.powerup_xploder)
			MatchManager.Instance.Scores.XploderPercentage_temp += 0.1f;
		
		currentWord += c;
	}

	public static void Backspace()
	{
		// Expects a non-empty word; the last character is removed before the direction is
		// recomputed from the remaining selection.
		currentWord = currentWord.Remove(currentWord.Length - 1);
		
		if (sc_SlotInput.selectedSlots.Count >= 2)
		{
			lastWordInputDirection = sc_SlotInput.selectedSlots[sc_SlotInput.selectedSlots.Count - 2].GetDirectionTo(sc_SlotInput.selectedSlots[sc_SlotInput.selectedSlots.Count - 1]);
		}

		if (MatchManager.Instance != null && MatchManager.Instance.levelRules.powerup_xploder)
			MatchManager.Instance.Scores.XploderPercentage_temp -= 0.1f;
	}

	public static void Clear()
	{


		currentWord = string.Empty;
		
		if (MatchManager.Instance != null)
			MatchManager.Instance.Scores.XploderPercentage_temp = MatchManager.Instance.Scores.XploderPercentage;
	}

	public static bool isEmpty
	{
		get
		{
			return currentWord.Length == 0;
		}
	}

	public static void DestroyWordTiles(bool generateXploderOnLastTile = false)
	{
		int counter = -1;
		foreach(sc_Slot s_ in sc_SlotInput.selectedSlots)
		{
			if (s_.Tile != null)
			{
				s_.Tile.AnimationDeselect();
			}
			counter++;
			
			if (!generateXploderOnLastTile || counter != sc_SlotInput.selectedSlots.Count - 1)
			{
				// Delays grow with position: the third slot, with counter 2, explodes after 2 ×
				// 0.02 = 0.04 seconds.
				s_.ExplodeTile( counter * CHAIN_DESTROY_DELAY );
				if (MatchManager.Instance != null && s_.Tile != null && s_.Tile.tileType == sc_Tile.TileType.LineXploder)
				{
					MatchManager.Instance.levelStats.bonus_used += 1;
				}
			} 
			else
			{
				s_.ExplodeTile( counter * CHAIN_DESTROY_DELAY );

				if (MatchManager.Instance != null && s_.Tile != null && s_.Tile.tileType == sc_Tile.TileType.LineXploder)
				{
					MatchManager.Instance.levelStats.bonus_used += 1;
				}


		        // When a Token sits directly above the last slot, the xploder is spawned in the
		        // token's slot instead of the last one.
		        if (s_.GetCeilingSlot() != null && s_.GetCeilingSlot().Tile != null && s_.GetCeilingSlot().Tile.tileType ==  sc_Tile.TileType.Token) {
		            s_.GetCeilingSlot().spawningType = sc_Tile.TileType.LineXploder;
		        } else {
		            s_.spawningType = sc_Tile.TileType.LineXploder;
		        }

				if (MatchManager.Instance != null)
				{
					MatchManager.Instance.levelStats.bonus_created++;
				}

			}
		}

		if (MatchManager.Instance != null)
		{
			// A plain word commits the temporary percentage; creating an xploder uses it up and
			// resets both values to zero.
			if (!generateXploderOnLastTile)
			{
				MatchManager.Instance.Scores.XploderPercentage = MatchManager.Instance.Scores.XploderPercentage_temp;
			}
			else
			{
				MatchManager.Instance.Scores.XploderPercentage = 0;
				MatchManager.Instance.Scores.XploderPercentage_temp = 0;
			}
		}

		

	}
}
