/*
 * Holds one grid slot's type, spawn tile type and bomb countdown. It is built either from a live
 * sc_Slot or from JSON text, and ToJSON writes it back as integer strings.
 */
using UnityEngine;
public class SlotSaveStruct
{
	public sc_Slot.SlotType slotType;
	public sc_Tile.TileType spawnType;
	public int bombCountdown = 5;
	
	public SlotSaveStruct(string JSONString)
	{
		SimpleJSON.JSONNode aJSONClass = SimpleJSON.JSON.Parse(JSONString);
		
		slotType = (sc_Slot.SlotType)aJSONClass["slotType"].AsInt;
		spawnType = (sc_Tile.TileType)aJSONClass["spawnType"].AsInt;
		bombCountdown = aJSONClass["bombCountdown"].AsInt;
		// A missing or negative countdown loads as 0.
		if (bombCountdown <= 0) bombCountdown = 0;
	}
	
	public SlotSaveStruct(sc_Slot slot)
	{		
		slotType = slot.slotType;
		spawnType = slot.spawningType;
		
		// Without a tile, the countdown keeps its default of 5.
		if (slot.Tile != null)
			bombCountdown = slot.Tile.bombCountDown;
	}
	
	public SimpleJSON.JSONClass ToJSON()
	{
		SimpleJSON.JSONClass aJSONClass = new SimpleJSON.JSONClass();
		aJSONClass["slotType"] = ((int)slotType).ToString();
		aJSONClass["spawnType"] = ((int)spawnType).ToString();
		aJSONClass["bombCountdown"] = bombCountdown.ToString();
		
		return aJSONClass;
	}
}
