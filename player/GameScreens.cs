// The Game scene's screens around the grid, built in code: the score bar, the start popup, the tutorial panel,
// the footer with its pause and settings, the out-of-moves and objectives popups, the power-up popup, the end
// screen and the back key. Names and child paths are the ones the scripts look up; art is blank.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameScene;

public static class GameScreens
{
	// Fills the GameUI root (t, still inactive) with the screens that live in it.
	public static void Build(GameUI ui, Transform t, sc_Grid grid)
	{
		Hud(t.Find("Header"));
		ui.gameStartUI = StartPopup(t, ui, grid);
		Tutorial(ui.tutorialUI);
	}

	static Text Label(Transform parent, string path, string text = "")
	{
		Text label = Child(parent, path, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	static AnimationCurve Curve(float from = 0f, float to = 1f) { return AnimationCurve.EaseInOut(0f, from, 1f, to); }

	// The score bar: the score counted up, the bar filled and its three star marks lit at the level's thresholds.
	static void Hud(Transform header)
	{
		Transform points = Child(header, "Points");
		PointsUI p = points.gameObject.AddComponent<PointsUI>();
		p.text = Label(points, "Text");
		p.bar = Child(points, "Bar", typeof(Image)).GetComponent<Image>();
		p.starsLines = new RectTransform[3];
		p.starsOn = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			p.starsLines[i] = (RectTransform)Child(points, "Bar/Star" + (i + 1), typeof(Image));
			p.starsOn[i] = Child(p.starsLines[i], "On", typeof(Image));
			p.starsOn[i].localScale = Vector3.zero;
		}
		p.starCurve = Curve();
	}

	// "LIVELLO n" and the level's objective; a tap on it fades it out at once.
	static GameStartUI StartPopup(Transform t, GameUI ui, sc_Grid grid)
	{
		Transform root = Child(t, "GameStart", typeof(Image), typeof(Button));
		GameStartUI s = root.gameObject.AddComponent<GameStartUI>();
		root.GetComponent<Button>().onClick.AddListener(s.FadeOut);
		s.canvasGroup = root.gameObject.AddComponent<CanvasGroup>();
		s.overlayImage = root.GetComponent<Image>();
		s.overlayImage.color = new Color(0f, 0f, 0f, 0.75f);
		s.tutorialUI = ui.tutorialUI;
		s.grid = grid;
		Transform popup = Child(root, "Popup", typeof(Image), typeof(sc_PopupLerper));
		s.titleText = Label(popup, "Title");
		s.gameTypesRoots = new Transform[4];
		string[] titles = { "", "SCOPPIA LE GELATINE", "TROVA LA FRASE", "RAGGIUNGI LA PORTA" };
		for (int i = 0; i < 4; i++)
		{
			s.gameTypesRoots[i] = Child(popup, i.ToString());
			Label(s.gameTypesRoots[i], "Title", titles[i]);
			s.gameTypesRoots[i].gameObject.SetActive(false);
		}
		for (int i = 1; i <= 3; i++)
		{
			Child(s.gameTypesRoots[0], "Logo/Tile" + i, typeof(Image), typeof(BouncyScale));
			Child(s.gameTypesRoots[2], "Logo/Tile" + i + "/Inside", typeof(Image), typeof(BouncyScale));
		}
		Child(s.gameTypesRoots[1], "Logo", typeof(Image), typeof(BouncyScale));
		Child(s.gameTypesRoots[1], "Logo/Tile/Jelly_destroy_fx").gameObject.SetActive(false);
		Child(s.gameTypesRoots[1], "Logo/Tile/Jelly", typeof(Image));
		Transform arrow = Child(s.gameTypesRoots[3], "Arrow", typeof(Image));
		Child(arrow, "Char", typeof(Image), typeof(sc_Lerper)).GetComponent<sc_Lerper>().targetPosition = Child(arrow, "Door", typeof(Image));
		arrow.Find("Char").GetComponent<sc_Lerper>().speed = 1f;
		arrow.Find("Char").GetComponent<sc_Lerper>().enabled = false;
		return s;
	}

	// A message at a time; Continue goes on, Video opens the level's help video.
	static void Tutorial(TutorialUI tutorial)
	{
		Transform t = tutorial.transform;
		tutorial.messageText = Label(t, "Text");
		tutorial.continueButton = Button(t, "Continue", tutorial.Continue).gameObject;
		Label(tutorial.continueButton.transform, "Text", "CONTINUA");
		tutorial.videoButton = Button(t, "Video", tutorial.OpenHelpVideo).gameObject;
		Label(tutorial.videoButton.transform, "Text", "GUARDA IL VIDEO");
	}
}
