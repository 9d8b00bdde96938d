// The Editor scene: the Game scene with the level editor on it, as a level designer opens it in Unity. The editor's
// rules start as the Inspector would show them: the rules of the level the grid loaded. The player does the
// Inspector's part: the `editor` command calls the editor's public methods (its buttons) with their arguments.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class EditorScene
{
	public static void Build()
	{
		// Unity's editor runs in the project folder: the editor's paths (Assets/Resources/Level Data) start there.
		Environment.CurrentDirectory = Engine.ProjectRoot;
		GameScene.Build();
		new GameObject("LevelEditor").AddComponent<sc_LevelEditor>().levelRules = MatchManager.Instance.levelRules;
	}

	// "Method arg ...": calls that public method of the scene's level editor, as its Inspector button; a TextAsset
	// argument is the level file of that name under Level Data. "Remove" removes the editor, as the Inspector's Remove
	// Component: the slots go back to play. Then a frame runs. Returns what to print.
	public static string Call(string line)
	{
		sc_LevelEditor editor = UnityEngine.Object.FindObjectOfType<sc_LevelEditor>();
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (editor == null || words.Length == 0) return "no level editor here";
		if (words[0] == "Remove")
		{
			UnityEngine.Object.Destroy(editor);
			Engine.Step();
			return "editor removed";
		}
		MethodInfo method = typeof(sc_LevelEditor).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
			.FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1);
		if (method == null) return "no editor method " + words[0] + " with " + (words.Length - 1) + " arguments";
		object[] args = method.GetParameters().Select((p, i) => p.ParameterType == typeof(TextAsset) ? Resources.Load<TextAsset>("Level Data/" + words[i + 1]) :
			Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		object result = method.Invoke(editor, args);
		Engine.Step();
		return words[0] + (result != null ? ": " + result : " done");
	}
}
