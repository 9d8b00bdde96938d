// The scenes, built in code as the Unity scenes would hold them, in build order: Splash = 0, Home = 1, Game = 2.
using System.Linq;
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

	// What every scene holds: the camera, the EventSystem that lets clicks through and the sounds.
	public static void Common()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		Sounds();
	}

	// The scene's Global sc_AudioDictionary, a blank clip for each name the code plays (Home loaded under the splash
	// finds the splash's).
	public static void Sounds()
	{
		if (AudioDictionary.instance != null) return;
		var go = new GameObject("AudioDictionary");
		go.SetActive(false);
		sc_AudioDictionary sounds = go.AddComponent<sc_AudioDictionary>();
		sounds.Global = true;
		sounds.sounds = Enumerable.Range(1, 11).Select(i => "tile_pop_" + i).Concat(new[] { "tile_pops", "rock_tile", "jelly",
			"word_correct", "wrong_word", "bonus_tile_created", "powerup_hammer", "powerup_x2", "bonus_effect", "bomb_tile",
			"locked_tile", "popup_in", "popup_out", "wheel_spin", "wheel_win", "feedback_button", "boom", "star_cleared",
			"new_level_on_map", "movestobonus", "level_cleared", "stamp_money" }).Select(Resources.Load<AudioClip>).ToArray();
		go.SetActive(true);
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
