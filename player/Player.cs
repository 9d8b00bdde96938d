// The player's commands and its text view of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
		Engine.LoadSceneNow(scene);
		Engine.Step();
		PrintChanges();
	}

	// Runs one command; false when the player should stop.
	public bool Run(string line)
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
		return Engine.AllObjects().Where(g => g.activeInHierarchy).FirstOrDefault(g => g.name == name || PathOf(g).EndsWith("/" + name));
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// The scene as text: the scene name, then each active panel's texts and buttons.
	public static List<string> Screen()
	{
		var lines = new List<string> { "scene: " + Engine.LoadedScene };
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!go.activeInHierarchy) continue;
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add(PathOf(go) + ": \"" + text.text.Replace("\n", " ") + "\"");
			if (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null) lines.Add("[" + PathOf(go) + "]");
		}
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
