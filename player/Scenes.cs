// The scenes, built in code as the Unity scenes would hold them, in build order: Splash = 0, Home = 1, Game = 2.
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", SplashScene.Build);
		Engine.RegisterScene("Home", HomeScene.Build);
		Engine.RegisterScene("Game", GameScene.Build);
		Engine.RegisterScene("Editor", EditorScene.Build);
		SocialParts.Register();
	}

	// What every scene holds: the camera and the EventSystem that lets clicks through.
	public static void Common()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
	}

	// The objects kept across scenes, made by the first scene or by any scene that finds them missing:
	// Manager with BetterPrefs (Encrypted off), and MatchManager.
	public static void Persistent()
	{
		DeviceServices.Persistent();
		if (Manager.Instance == null)
		{
			var go = new GameObject("Manager");
			go.SetActive(false);
			Set(go.AddComponent<BetterPrefs>(), "Encrypted", false);
			go.AddComponent<Manager>();
			go.SetActive(true);
		}
		if (MatchManager.Instance == null) new GameObject("MatchManager").AddComponent<MatchManager>();
	}

	// Sets a field by name, as the inspector would (private serialized fields too).
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}
}
