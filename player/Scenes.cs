// The scenes, built in code as the Unity scenes would hold them, in build order: Splash = 0, Home = 1, Game = 2.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", Common);
		Engine.RegisterScene("Home", Common);
		Engine.RegisterScene("Game", Common);
	}

	// What every scene holds: the camera and the EventSystem that lets clicks through.
	static void Common()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
	}
}
