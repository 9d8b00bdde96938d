// The Game scene's parts for sharing a word: the screenshot camera (sc_ScreenshotTaker, off until a share) and the
// screenshot stage (VerboomScreenshot) with the word's letter tiles and the header, on the "Screenshot" layer that
// only the screenshot camera sees. Called from GameScene.Build once the grid and GameUI are made.
using UnityEngine;
using UnityEngine.UI;

public static class ShareParts
{
	public static void Build(sc_Grid grid)
	{
		int layer = LayerMask.NameToLayer("Screenshot");

		GameObject cam = new GameObject("ScreenshotCamera");
		Camera camera = cam.AddComponent<Camera>();
		camera.cullingMask = 1 << layer;
		camera.enabled = false;

		GameObject stage = new GameObject("ScreenshotStage", typeof(RectTransform), typeof(Canvas));
		stage.SetActive(false);
		VerboomScreenshot shot = stage.AddComponent<VerboomScreenshot>();
		shot.gameCamera = Camera.main;
		shot.screenshotCamera = cam.AddComponent<sc_ScreenshotTaker>();
		shot.grid = grid;
		shot.wordDisplay = GameScene.Child(stage.transform, "Word");
		for (int i = 0; i < 12; i++) GameScene.Child(shot.wordDisplay, i + "/Letter", typeof(Image));
		shot.headerText = GameScene.Child(stage.transform, "Header", typeof(Text)).GetComponent<Text>();
		foreach (Transform t in stage.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = layer;
		stage.SetActive(true);
	}
}
