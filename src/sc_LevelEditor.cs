/*
 * In-editor level designer that flags every grid slot for edit input, cycles edit modes with
 * Space, and reads and writes level JSON files. Slots must be flagged again after anything that
 * rebuilds them, which NewMap and LoadFromDisk do, and OnDestroy clears the flag. SaveToDisk
 * gathers slots, per-side respawner states, rules and letter strings into a GridSaveStruct.
 * LoadFromDisk applies one to the grid and freezes it.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public class sc_LevelEditor : MonoBehaviour
{

	public enum EditMode
	{
		GridShaping,
		SlotType,
		AddRocks,
		AddToken,
		AddPadlocks,
		AddBomb,
		Respawners
	}

	public EditMode currentMode;
	private sc_Grid grid;
	public MatchManager.LevelRules levelRules;
	public string letters_respawnQueue=string.Empty;
	public string letters_fixedLetters=string.Empty;
	public string letters_forbiddenLetters=string.Empty;
	// Use this for initialization
	void Awake ()
	{
		// Requires an object tagged Grid in the scene; tiles already present are removed.
		grid = GameObject.FindGameObjectWithTag ("Grid").GetComponent<sc_Grid> ();
		foreach (sc_Slot s in grid.SlotList()) {
			s.GetComponent<sc_SlotInput> ().editMode = true;
			s.GetComponent<sc_SlotInput> ().editor = this;
		}
		ClearTiles ();	
	}

	void OnDestroy ()
	{
		foreach (sc_Slot s in grid.SlotList()) {
			s.GetComponent<sc_SlotInput> ().editMode = false;

		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Space)) {
			// Wraps past the last mode; e.g. Space on Respawners (6) returns to GridShaping (0).
			int index = ((int)currentMode + 1) % System.Enum.GetNames (typeof(EditMode)).Length;
			currentMode = (EditMode)index;
		}
	}

	public void ClearTiles ()
	{
		// Destroys every Tile-tagged object in the scene, not only this grid's tiles.
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Tile")) {
			GameObject.Destroy (g);
		}
	}

	public void FillTiles ()
	{
		grid.FillWithTiles (WordsHelper.GetRandomCharMatrix (grid.width, grid.height));
	}

	public void NewMap (int width, int height)
	{	
		grid.Initialize(width, height);
		grid.CreateBoundaryGraphics();
		
		foreach (sc_Slot s in grid.SlotList()) {
			s.GetComponent<sc_SlotInput> ().editMode = true;
			s.GetComponent<sc_SlotInput> ().editor = this;
		}
		
		letters_fixedLetters = string.Empty;
		// Writes one '0' per cell, so a 5x4 map gets a 20-character string.
		for (int i = 0; i < width * height; i++)
		{
			letters_fixedLetters += '0';
		}

		letters_forbiddenLetters=string.Empty;
	}
	
	public void UnfreezeMap(){
		grid.UnFreeze();
	}

	public bool SaveToDisk (string levelname, string filename)
	{
		GridSaveStruct saveStruct = new GridSaveStruct ();
		saveStruct.gridName = levelname;
		saveStruct.width = grid.width;
		saveStruct.height = grid.height;
		List<sc_Slot> slots = grid.SlotList ();
		saveStruct.slots = new List<SlotSaveStruct> (slots.Count);
		for (int i = 0; i < slots.Count; i++) {
			saveStruct.slots.Add (new SlotSaveStruct (slots [i]));
		}
		

		// Sides 0-3 map to north, east, south and west; each side's array holds max(width,height)
		// entries, e.g. 6 for a 6x4 grid, read from tileRespawners[side, j].
		for(int i=0;i<4;i++){
			for(int j=0;j<Mathf.Max(saveStruct.width,saveStruct.height);j++){
				switch(i){
				case 0:
					if(saveStruct.respawners_north==null){
						saveStruct.respawners_north=new bool[Mathf.Max(saveStruct.width,saveStruct.height)];
					}
					saveStruct.respawners_north[j]=grid.tileRespawners[0,j].enabled;
					break;
				case 1:
					if(saveStruct.respawners_east==null){
						saveStruct.respawners_east=new bool[Mathf.Max(saveStruct.width,saveStruct.height)];
					}
					saveStruct.respawners_east[j]=grid.tileRespawners[1,j].enabled;
					break;
				case 2:
					if(saveStruct.respawners_south==null){
						saveStruct.respawners_south=new bool[Mathf.Max(saveStruct.width,saveStruct.height)];
					}
					saveStruct.respawners_south[j]=grid.tileRespawners[2,j].enabled;
					break;
				case 3:
					if(saveStruct.respawners_west==null){
						saveStruct.respawners_west=new bool[Mathf.Max(saveStruct.width,saveStruct.height)];
					}
					saveStruct.respawners_west[j]=grid.tileRespawners[3,j].enabled;
					break;
				}
			}
		}

		saveStruct.levelRules = this.levelRules;
		saveStruct.respawnQueue=letters_respawnQueue;
		saveStruct.fixedLetters=letters_fixedLetters;
		saveStruct.forbiddenLetters=letters_forbiddenLetters;
		JSONClass container = saveStruct.ToJSON ();
		
		// The path is relative to the working directory; the folder is created on the first save.
		if (! System.IO.Directory.Exists ("Assets/Resources/Level Data")) {
			System.IO.Directory.CreateDirectory ("Assets/Resources/Level Data");
		}
		
		// Passing false overwrites any existing file of that name; the JSON is written as a single
		// line.
		StreamWriter saveWriter = new System.IO.StreamWriter ("Assets/Resources/Level Data/" + filename + ".txt", false);
		if (saveWriter != null) {
			saveWriter.WriteLine (container.ToString ());
			saveWriter.Flush ();
			saveWriter.Close ();
		}
		return true;
	}
	
	public bool LoadFromDisk (TextAsset JSONGrid)
	{
		GridSaveStruct saveStruct = new GridSaveStruct ();
		saveStruct.FromJson (JSONGrid.text);
		grid.LoadFromSaveStruct (saveStruct);
		foreach (sc_Slot s in grid.SlotList()) {
			s.GetComponent<sc_SlotInput> ().editMode = true;
			s.GetComponent<sc_SlotInput> ().editor = this;
		}
		foreach (sc_Slot s in grid.SlotList()) {
			// Slots with a non-Normal spawning type get a freshly instantiated tile with the
			// placeholder character 'a'.
			if (s.spawningType != sc_Tile.TileType.Normal) {
				GameObject t = GameObject.Instantiate (s.parentGrid.prefab_Tile.gameObject) as GameObject;
				sc_Tile tile=t.GetComponent<sc_Tile>();
				tile.Character='a';
				s.SpawnTile (tile);
			}
		}
		this.levelRules=saveStruct.levelRules;
		this.letters_respawnQueue=saveStruct.respawnQueue;
		this.letters_fixedLetters=saveStruct.fixedLetters;
		this.letters_forbiddenLetters=saveStruct.forbiddenLetters;
		// Freezes the grid with float.MaxValue so it stays frozen; UnfreezeMap releases it.
		grid.FreezeMap(float.MaxValue);
		return true;
	}

	void OnGUI ()
	{
		// Shows the active edit mode in the top-left corner.
		GUI.Label (new Rect (10, 10, 400, 100), string.Format ("EDITOR: {0}", currentMode));
	}
}
