// The Splash scene, built in code: the splash image with its loading letters and the SplashScreen that bounces
// them, tries the level download and loads Home additively under the splash; the sounds; and the persistent objects,
// made once.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameScene;

public static class SplashScene
{
	public static void Build()
	{
		Scenes.Persistent();
		Scenes.Sounds();
		var splash = new GameObject("Splash", typeof(RectTransform), typeof(Canvas));
		splash.SetActive(false);
		Child(splash.transform, "Image", typeof(RawImage));
		var screen = new GameObject("SplashScreen").AddComponent<SplashScreen>();
		screen.splashObject = splash;
		screen.splashImage = Resources.Load<Texture>("Splash");
		screen.loadingLetters = "CARICAMENTO".Select((c, i) =>
		{
			Transform letter = Child(splash.transform, "Loading/" + i, typeof(Text));
			letter.GetComponent<Text>().text = c.ToString();
			BouncyScale b = letter.gameObject.AddComponent<BouncyScale>();
			b.enabled = false;
			return b;
		}).ToArray();
		splash.SetActive(true);
	}
}
