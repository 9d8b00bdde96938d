/*
 * Holds a saved level grid and converts it to and from SimpleJSON: its size, the slot list, one
 * respawner flag array per side, the letter strings and the level rules. ToJSON writes every value
 * as a string or a string array. FromJson reads the same keys back and fills in defaults for keys
 * that are missing. FromJson also derives levelRules.stars_thresholds, which ToJSON never writes,
 * from a complexity value and three speed factors. These come from the level's objective and from
 * its theme, which is taken from the number in gridName. Slots are serialized through
 * SlotSaveStruct, one slot each.
 */
using UnityEngine;
using System.Collections.Generic;
public class GridSaveStruct
{
	public string gridName = string.Empty;
	public int width;
	public int height;

	/// <summary>
	/// One flag per position along each side of the grid. ToJSON needs all four arrays to be
	/// non-null. FromJson sizes them from the JSON array lengths, not from width or height.
	/// </summary>
	public bool[] respawners_north;
	public bool[] respawners_east;
	public bool[] respawners_south;
	public bool[] respawners_west;
	
	public List<SlotSaveStruct> slots = new List<SlotSaveStruct>();
	
	public string respawnQueue = string.Empty;
	public string fixedLetters = string.Empty;
	public string forbiddenLetters = string.Empty;
	
	public MatchManager.LevelRules levelRules;
	
	public GridSaveStruct() //empty constructor
	{		
		
	}
	
	/// <summary>
	/// Every number and flag is stored as its ToString text, so on load the values come back
	/// through AsInt, AsBool or AsFloat. The levelRules fields must already be set, and
	/// stars_threshold_modifier needs at least three entries.
	/// </summary>
	public SimpleJSON.JSONClass ToJSON()
	{
		SimpleJSON.JSONClass aJSONClass = new SimpleJSON.JSONClass();
		aJSONClass["gridName"] = gridName;
		aJSONClass["width"] = width.ToString();
		aJSONClass["height"] = height.ToString();
		
		//slots
		aJSONClass["slots"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < slots.Count; i++)
		{
			// Each slot becomes a nested JSON object, which FromJson turns back into text and
			// reparses one slot at a time.
			aJSONClass["slots"].Add(slots[i].ToJSON());
		}
		
		//respawners
		aJSONClass["respawners_north"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < respawners_north.Length; i++)
		{
			aJSONClass["respawners_north"].Add(respawners_north[i].ToString());
		}
		
		aJSONClass["respawners_east"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < respawners_east.Length; i++)
		{
			aJSONClass["respawners_east"].Add(respawners_east[i].ToString());
		}
		
		aJSONClass["respawners_south"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < respawners_south.Length; i++)
		{
			aJSONClass["respawners_south"].Add(respawners_south[i].ToString());
		}
		
		aJSONClass["respawners_west"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < respawners_west.Length; i++)
		{
			aJSONClass["respawners_west"].Add(respawners_west[i].ToString());
		}
		
		//levelRules
		aJSONClass["rules_objective_tilesToDestroy"] = levelRules.objective_tilesToDestroy.ToString();
		// Writing Empty instead of null keeps the key present with an empty value. FromJson maps a
		// missing or null value back to Empty as well.
		if (levelRules.objective_sentenceToFind == null) 
			levelRules.objective_sentenceToFind = string.Empty;
		aJSONClass["rules_objective_sentenceToFind"] = levelRules.objective_sentenceToFind.ToString();
		aJSONClass["rules_objective_jellies"] = levelRules.objective_jelliesToDestroy.ToString();
		aJSONClass["rules_timers_allowedMoves"] = levelRules.timers_allowedMoves.ToString();
		// A token_min of zero or less is left out of the JSON, and FromJson then loads 7, so such
		// a value does not survive a round trip.
		if (levelRules.token_min > 0) aJSONClass["rules_token_min"] = levelRules.token_min.ToString();
		aJSONClass["rules_score_modifiers"] = new SimpleJSON.JSONArray();
		for(int i = 0; i < 3; i++)
			aJSONClass["rules_score_modifiers"].Add(levelRules.stars_threshold_modifier[i].ToString());
		
		
		//letters
		aJSONClass["letters_respawnQueue"] = respawnQueue;
		aJSONClass["letters_fixedLetters"] = fixedLetters;
		aJSONClass["letters_forbiddenLetters"] = forbiddenLetters;
		
		return aJSONClass;
	}
	
	/// <summary>
	/// Replaces every field from the given JSON text, allocating new lists and arrays rather than
	/// reusing the old ones.
	/// </summary>
	public void FromJson(string JSONClass) {
		SimpleJSON.JSONNode aJSONClass = SimpleJSON.JSON.Parse(JSONClass);
		
		gridName = aJSONClass["gridName"];
		width = aJSONClass["width"].AsInt;
		height = aJSONClass["height"].AsInt;
		
		SimpleJSON.JSONArray aJSONArray = aJSONClass["slots"].AsArray;
		slots = new List<SlotSaveStruct>();
		for(int i = 0; i < aJSONArray.Count; i++)
		{
			// ToString turns the element back into JSON text because the SlotSaveStruct
			// constructor parses a string.
			slots.Add(new SlotSaveStruct(aJSONArray[i].ToString()));
		}
		
		//respawners
		aJSONArray = aJSONClass["respawners_north"].AsArray;
		respawners_north = new bool[aJSONArray.Count];
		for(int i = 0; i < aJSONArray.Count; i++)
		{
			respawners_north[i] = aJSONArray[i].AsBool;
		}
		
		aJSONArray = aJSONClass["respawners_east"].AsArray;
		respawners_east = new bool[aJSONArray.Count];
		for(int i = 0; i < aJSONArray.Count; i++)
		{
			respawners_east[i] = aJSONArray[i].AsBool;
		}
		
		aJSONArray = aJSONClass["respawners_south"].AsArray;
		respawners_south = new bool[aJSONArray.Count];
		for(int i = 0; i < aJSONArray.Count; i++)
		{
			respawners_south[i] = aJSONArray[i].AsBool;
		}
		
		aJSONArray = aJSONClass["respawners_west"].AsArray;
		respawners_west = new bool[aJSONArray.Count];
		for(int i = 0; i < aJSONArray.Count; i++)
		{
			respawners_west[i] = aJSONArray[i].AsBool;
		}
		
		//levelRules
		levelRules.objective_tilesToDestroy = aJSONClass["rules_objective_tilesToDestroy"].AsInt;
		levelRules.objective_sentenceToFind = aJSONClass["rules_objective_sentenceToFind"];
		if (levelRules.objective_sentenceToFind == null) levelRules.objective_sentenceToFind = string.Empty;
		levelRules.objective_jelliesToDestroy = aJSONClass["rules_objective_jellies"].AsInt;
		levelRules.timers_allowedMoves = aJSONClass["rules_timers_allowedMoves"].AsInt;
		// A missing key gives a token_min of 7, so a level saved with no other objective falls
		// into the token_min branch below.
		if (aJSONClass["rules_token_min"] != null) levelRules.token_min = aJSONClass["rules_token_min"].AsInt;
		else levelRules.token_min = 7;
		// The thresholds are always recomputed below. The modifiers default to 1 and are replaced
		// only when the file holds exactly three of them.
		levelRules.stars_thresholds = new float[] {float.MaxValue, float.MaxValue, float.MaxValue};
		levelRules.stars_threshold_modifier = new float[] {1,1,1};
		
		SimpleJSON.JSONArray starModifiers = aJSONClass["rules_score_modifiers"].AsArray;
		if (starModifiers != null && starModifiers.Count == 3)
		{
			for (int i = 0; i < 3; ++i)
				levelRules.stars_threshold_modifier[i] = starModifiers[i].AsFloat;
		}
		
		int levelNumber = -1;
		int theme = -1;
		// The text after the first six characters of gridName is read as the level number. Levels
		// are grouped into themes of PathManager.LEVELS_PER_THEME each, counted from level 1, so
		// with 20 per theme level 45 gives (45 - 1) / 20 = theme 2. If the parse fails, theme
		// stays -1, and any theme outside 0 to 6 keeps the defaults on the next line.
		if (int.TryParse(gridName.Substring(6), out levelNumber))
		{
			theme = (levelNumber - 1) / PathManager.LEVELS_PER_THEME;
		}
		
		// These defaults apply when no theme branch overrides them. Themes 2 to 6 change only
		// maxFast, so they keep minFast 0.65 and fastScore 0.85.
		float minFast = 0.65f, maxFast = 1.75f, fastScore = 0.85f;
		
		int complexity = 25;
		
		// Objectives are tested in the same order as GetLevelType in LevelPopupUI: tiles, then
		// jellies, then sentence, then tokens. The first positive one sets complexity; otherwise
		// it stays 25.
		if (levelRules.objective_tilesToDestroy > 0)
		{
			complexity = levelRules.objective_tilesToDestroy;
			
			if (theme == 0)
			{
				maxFast = 1f;
				minFast = 0.6f;
				fastScore = 0.65f;
			}
			else if (theme == 1)
			{
				minFast = 0.62f;
				maxFast = 1.1f;
				fastScore = 0.75f;
			}
			else if (theme == 2)
			{
				maxFast = 1.2f;
			}
			else if (theme == 3)
			{
				maxFast = 1.35f;
			}
			else if (theme == 4)
			{
				maxFast = 1.5f;
			}
			else if (theme == 5)
			{
				maxFast = 1.6f;
			}
			else if (theme == 6)
			{
				maxFast = 1.75f;
			}
		}
		else if (levelRules.objective_jelliesToDestroy > 0)
		{
			complexity = levelRules.objective_jelliesToDestroy;
			
			if (theme == 0)
			{
				minFast = 0.6f;
				maxFast = 1.7f;
				fastScore = 0.65f;
			}
			else if (theme == 1)
			{
				minFast = 0.62f;
				maxFast = 1.8f;
				fastScore = 0.75f;
			}
			else if (theme == 2)
			{
				maxFast = 1.9f;
			}
			else if (theme == 3)
			{
				maxFast = 2f;
			}
			else if (theme == 4)
			{
				maxFast = 2f;
			}
			else if (theme == 5)
			{
				maxFast = 2f;
			}
			else if (theme == 6)
			{
				maxFast = 2f;
			}
		}
		else if (levelRules.objective_sentenceToFind != null && levelRules.objective_sentenceToFind.Length > 0)
		{
			// Sentence complexity is two per character, dropping to 1.75 per character past 13
			// characters. A 10-character sentence gives 20, and a 16-character one gives 28.
			float sentenceMultipl = levelRules.objective_sentenceToFind.Length * 2;
			if (levelRules.objective_sentenceToFind.Length > 13)
				sentenceMultipl = levelRules.objective_sentenceToFind.Length * 1.75f;
			complexity = Mathf.RoundToInt(sentenceMultipl);
			
			if (theme == 0)
			{
				minFast = 0.6f;
				maxFast = 1.4f;
				fastScore = 0.65f;
			}
			else if (theme == 1)
			{
				minFast = 0.62f;
				maxFast = 1.5f;
				fastScore = 0.75f;
			}
			else if (theme == 2)
			{
				maxFast = 1.6f; 
			}
			else if (theme == 3)
			{
				maxFast = 1.7f;
			}
			else if (theme == 4)
			{
				maxFast = 1.8f;
			}
			else if (theme == 5)
			{
				maxFast = 1.9f;
			}
			else if (theme == 6)
			{
				maxFast = 2f;
			}
		}
		else if (levelRules.token_min > 0)
		{
			complexity = levelRules.token_min;
			
			if (theme == 0)
			{
				minFast = 0.6f;
				maxFast = 1.3f;
				fastScore = 0.65f;
			}
			else if (theme == 1)
			{
				minFast = 0.62f;
				maxFast = 1.4f;
				fastScore = 0.75f;
			}
			else if (theme == 2)
			{
				maxFast = 1.5f;
			}
			else if (theme == 3)
			{
				maxFast = 1.6f;
			}
			else if (theme == 4)
			{
				maxFast = 1.65f;
			}
			else if (theme == 5)
			{
				maxFast = 1.7f;
			}
			else if (theme == 6)
			{
				maxFast = 1.75f;
			}
		}
		
		// Extra points available from moves: allowed moves scaled by minFast and rounded, times
		// 750. For 20 moves and minFast 0.6 this is 12 * 750 = 9000.
		float addedPointsPerMove = Mathf.RoundToInt(levelRules.timers_allowedMoves * minFast) * 250 * 3;
		
		// Star one depends only on complexity and fastScore. Stars two and three add half and all
		// of the move bonus scaled by maxFast. Example for theme 0 with 20 tiles, 20 moves and
		// modifiers of 1: star one is 250 * 20 * 0.65 = 3250, star two 3250 + 9000 * 0.5 = 7750,
		// star three 3250 + 9000 = 12250. Star one's modifier is applied before stars two and
		// three build on it, so those two carry both modifiers.
		levelRules.stars_thresholds[0] = Mathf.RoundToInt(250 * complexity * fastScore) * levelRules.stars_threshold_modifier[0];
		levelRules.stars_thresholds[1] = (levelRules.stars_thresholds[0] + addedPointsPerMove * (maxFast / 2f)) * levelRules.stars_threshold_modifier[1];
		levelRules.stars_thresholds[2] = (levelRules.stars_thresholds[0] + addedPointsPerMove * (maxFast)) * levelRules.stars_threshold_modifier[2];
		
		respawnQueue = aJSONClass["letters_respawnQueue"];
		if (respawnQueue == null) respawnQueue = string.Empty;
		fixedLetters = aJSONClass["letters_fixedLetters"];
		// Without stored fixed letters, a string of width * height '0' characters is built, one
		// per cell, so a 6 by 8 grid gets 48.
		if (fixedLetters == null)
		{
			fixedLetters = string.Empty;
			for(int i = 0; i < width*height; i++)
			{
				fixedLetters += '0';
			}
		}
		forbiddenLetters = aJSONClass["letters_forbiddenLetters"];
		if (forbiddenLetters == null) forbiddenLetters = string.Empty;
	}
}
