// The scenes, built in code as the Unity scenes would hold them, in build order: Splash = 0, Home = 1, Game = 2.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", () => Camera());
		Engine.RegisterScene("Home", () => Camera());
		Engine.RegisterScene("Game", () => Camera());
	}

	static GameObject Camera()
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.AddComponent<UnityEngine.Camera>().orthographic = true;
		return go;
	}
}
