// The player's commands and its text view of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
	readonly TextWriter output;
	List<string> lastScreen = new List<string>();

	public Player(TextWriter output) { this.output = output; }

	public void Start(string scene)
	{
		Logged(() =>
		{
			Engine.LoadSceneNow(scene);
			Engine.Step();
			PrintChanges();
			return true;
		});
	}

	// Runs one command; false when the player should stop (quit, or the game quit).
	public bool Run(string line) { return Logged(() => Command(line)) && !Application.isQuitting; }

	// What a command or the screen's print sets off and throws is logged and the player goes on, as Unity does with
	// a script's exception.
	static bool Logged(Func<bool> run)
	{
		try { return run(); }
		catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); return true; }
	}

	bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait":
				Engine.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "click":
				GameObject target = FindActive(arg);
				if (target == null || !EventSystem.Click(target)) output.WriteLine("nothing to click: " + arg);
				Engine.Step();
				break;
			case "key":
				KeyCode key = arg == "escape" ? KeyCode.Escape : arg == "space" ? KeyCode.Space : KeyCode.None;
				if (key == KeyCode.None) { output.WriteLine("unknown key: " + arg); return true; }
				Input.PressKey(key);
				Engine.Step();
				break;
			case "drag":
			case "tap":
				string[] cells = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (!Drag(PrintChanges, cells.Take(words[0] == "tap" ? 1 : cells.Length).Select(c => c.Split(',')).Select(c => (int.Parse(c[0]), int.Parse(c[1]))).ToArray()))
					output.WriteLine("no grid slot at: " + arg);
				break;
			case "type":
				InputField field = Engine.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
				if (field == null) { output.WriteLine("no text field"); return true; }
				field.text = arg;
				break;
			case "scroll":
				Scroll(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "tilt":
				int o = Array.IndexOf(new[] { "portrait", "upsidedown", "left", "right" }, arg);
				if (o < 0) { output.WriteLine("unknown orientation: " + arg); return true; }
				Input.SetDeviceOrientation(DeviceOrientation.Portrait + o);
				Engine.Step();
				break;
			case "editor":
				output.WriteLine(EditorScene.Call(arg));
				break;
			case "network":
				Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "show":
				foreach (string l in Screen()) output.WriteLine(l);
				lastScreen = Screen();
				return true;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				return true;
		}
		PrintChanges();
		return true;
	}

	public void Quit() { Application.Quit(); }

	// An active object by name or by the end of its path.
	public static GameObject FindActive(string name)
	{
		return Engine.AllObjects().Where(g => g.activeInHierarchy).FirstOrDefault(g => g.name == name || ("/" + PathOf(g)).EndsWith("/" + name));
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	static sc_Grid Grid()
	{
		GameObject go = GameObject.FindGameObjectWithTag("Grid");
		return go != null ? go.GetComponent<sc_Grid>() : null;
	}

	// A finger on the grid: presses on the slot at column x, row y of the first cell, moves over each next one and
	// releases, through Input, with OnMouseDown/Enter/Over/Exit/Up sent to the slot under the pointer. First waits
	// (up to 10 s) for the grid to settle and take input, unless the slot is in the level editor's edit mode. False
	// when there is no such slot.
	public static bool Drag(params (int x, int y)[] path) { return Drag(null, path); }

	// The same, with what is on screen while the finger is still down (the word being formed) shown before it lifts.
	public static bool Drag(Action held, params (int x, int y)[] path)
	{
		sc_Grid grid = Grid();
		if (grid == null || path.Length == 0 || path.Any(p => p.x < 0 || p.y < 0 || p.x >= grid.width || p.y >= grid.height)) return false;
		for (int i = 0; i < 300 && !grid.slots[path[0].x, path[0].y].GetComponent<sc_SlotInput>().editMode && (grid.currentStatus != sc_Grid.Status.Active || grid.tilesWaitingToBeDestroyed + grid.movingTilesCount > 0 || !grid.slots[path[0].x, path[0].y].GetComponent<sc_SlotInput>().enabled); i++)
			Engine.Step();
		GameObject pressed = null, over = null;
		foreach ((int x, int y) in path)
		{
			Camera cam = Camera.main;
			float h = cam.orthographicSize, w = h * UnityEngine.Screen.width / UnityEngine.Screen.height;
			Vector3 l = Quaternion.Inverse(cam.transform.rotation) * (grid.slots[x, y].transform.position - cam.transform.position);
			Input.SetMousePosition(new Vector3((l.x / w + 1f) / 2f * UnityEngine.Screen.width, (l.y / h + 1f) / 2f * UnityEngine.Screen.height, 0f));
			Collider2D hit = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition));
			GameObject now = hit != null ? hit.gameObject : null;
			if (now != over) { Send(over, "OnMouseExit"); Send(now, "OnMouseEnter"); over = now; }
			if (pressed == null) { Input.SetMouseButton(0, true); Send(pressed = now, "OnMouseDown"); }
			Send(now, "OnMouseOver");
			Engine.Step();
		}
		if (held != null) held();
		Input.SetMouseButton(0, false);
		Send(pressed, "OnMouseUp");
		Send(over, "OnMouseExit");
		Engine.Step();
		return true;
	}

	// A finger on the screen's middle moved down by the pixels given (up when negative) over a third of a second,
	// then lifted: on the map this scrolls up to later levels.
	public static void Scroll(float pixels)
	{
		var from = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f + pixels / 2f, 0f);
		Input.SetMousePosition(from);
		Input.SetMouseButton(0, true);
		Engine.Step();
		for (int i = 1; i <= 10; i++)
		{
			Input.SetMousePosition(from - new Vector3(0f, pixels * i / 10f, 0f));
			Engine.Step();
		}
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	static void Send(GameObject go, string message) { if (go != null) go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver); }

	// The grid a row a line: "#" hole, "." empty, a letter, "R3".."R1" rock, "T" token, "D" its door, "L" locked
	// padlock; after a letter "*" line exploder, "2" double letter, "l" open padlock, "!n" bomb with its countdown;
	// "~n" jelly layers; "^" the tile bounces as a hint. Then score, moves left, where tiles fall and the objective;
	// the HUD: the word preview's letters and colour, the score bar with its lit star marks, the bonus bar; the
	// reshuffle popup.
	static IEnumerable<string> GridView()
	{
		sc_Grid g = Grid();
		MatchManager m = MatchManager.Instance;
		if (g == null || g.slots == null || m == null) yield break;
		for (int y = 0; y < g.height; y++)
			yield return "grid row " + y + ": " + string.Concat(Enumerable.Range(0, g.width).Select(x => Cell(g.slots[x, y]).PadRight(6)));
		MatchManager.LevelRules r = m.levelRules;
		MatchManager.LevelScores s = m.Scores;
		yield return "score " + s.score + ", moves left " + (r.timers_allowedMoves - s.totalMoves) + ", gravity " + g.currentOrientation + ", objective: " +
			(!string.IsNullOrEmpty(r.objective_sentenceToFind) ? "sentence \"" + r.objective_sentenceToFind + "\", found \"" + new string(s.sentenceFound) + "\"" :
			r.objective_jelliesToDestroy > 0 ? "jellies " + s.tilesDestroyed_jelly + "/" + r.objective_jelliesToDestroy :
			r.objective_tilesToDestroy > 0 ? "letters " + s.tilesDestroyed + "/" + r.objective_tilesToDestroy :
			"token to the door" + (sc_GameReferee.Instance != null && sc_GameReferee.Instance.HasTokenReachedTarget() ? " (reached)" : ""));
		GameUI ui = GameUI.Instance;
		if (ui == null || !ui.gameObject.activeInHierarchy) yield break;
		Image[] word = ui.currentWord.Cast<Transform>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.GetChild(0).GetComponent<Image>()).ToArray();
		if (word.Length > 0 && !Shrunk(ui.currentWord))
			yield return "word: " + string.Concat(word.Select(l => l.sprite != null ? l.sprite.name.Replace("letter_", "") : "?")) + (word[0].color == ui.wordLetterColorOK ? " (OK colour)" : " (normal colour)");
		PointsUI p = ui.GetComponentInChildren<PointsUI>();
		yield return "score bar " + Mathf.RoundToInt(p.bar.fillAmount * 100) + "%, star marks lit: " + (p.starsOn.Any(o => !Shrunk(o)) ? string.Join(" ", Enumerable.Range(1, 3).Where(i => !Shrunk(p.starsOn[i - 1]))) : "none") +
			"; bonus bar " + Mathf.RoundToInt(ui.bonus.GetComponent<Image>().fillAmount * 100) + "%";
		if (ui.reshuffle.gameObject.activeInHierarchy && !Shrunk(ui.reshuffle.transform)) yield return "reshuffle popup: no word left, the tiles are shuffled";
	}

	static string Cell(sc_Slot slot)
	{
		if (slot.slotType == sc_Slot.SlotType.Hidden) return "#";
		string jelly = slot.slotType >= sc_Slot.SlotType.Jelly_3 ? "~" + (6 - (int)slot.slotType) : "";
		sc_Tile t = slot.Tile;
		if (t == null) return "." + jelly;
		string c = t.Character.ToString();
		switch (t.tileType)
		{
			case sc_Tile.TileType.Rock_3: c = "R3"; break;
			case sc_Tile.TileType.Rock_2: c = "R2"; break;
			case sc_Tile.TileType.Rock_1: c = "R1"; break;
			case sc_Tile.TileType.Token: c = "T"; break;
			case sc_Tile.TileType.TokenTarget: c = "D"; break;
			case sc_Tile.TileType.Padlock_locked: c = "L"; break;
			case sc_Tile.TileType.Padlock_unlocked: c += "l"; break;
			case sc_Tile.TileType.LineXploder: c += "*"; break;
			case sc_Tile.TileType.DoubleLetter: c += "2"; break;
			case sc_Tile.TileType.Bomb: c += "!" + t.bombCountDown; break;
		}
		BouncyScale bounce = t.GetComponent<BouncyScale>();
		return c + jelly + (bounce.going && bounce.speed == 11f ? "^" : ""); // 11: AnimationHint's speed
	}

	// Scaled to nothing (as popups are before they open, and stars before they are won): not on screen.
	static bool Shrunk(Transform t)
	{
		for (; t != null; t = t.parent) if (t.localScale.x == 0f || t.localScale.y == 0f) return true;
		return false;
	}

	// The scene as text: the scene name, then each active panel's texts and buttons; coins, lives and the sound settings.
	public static List<string> Screen()
	{
		var lines = new List<string> { "scene: " + Engine.LoadedScene };
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!go.activeInHierarchy || Shrunk(go.transform)) continue;
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add(PathOf(go) + ": \"" + text.text.Replace("\n", " ") + "\"");
			if (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null) lines.Add("[" + PathOf(go) + "]");
		}
		if (GUI.lastLabel != null) lines.Add("label: \"" + GUI.lastLabel + "\"");
		Manager m = Manager.Instance;
		if (m != null) lines.Add("coins " + m.Coins + ", lives " + m.Lifes + ", music " + (m.Music ? "on" : "off") + ", effects " + (m.Effects ? "on" : "off"));
		lines.AddRange(GridView());
		lines.AddRange(HomeScene.MapView());
		lines.AddRange(SocialParts.View());
		return lines;
	}

	void PrintChanges()
	{
		List<string> now = Screen();
		foreach (string l in lastScreen.Except(now)) output.WriteLine("- " + l);
		foreach (string l in now.Except(lastScreen)) output.WriteLine("+ " + l);
		lastScreen = now;
	}
}
