/*
 * Captures the screen a few rendered frames after a request, then saves, shares or hands off the
 * image. TakeScreenshot only records the options. OnPostRender moves through two waiting stages on
 * successive renders and captures on the third, once LateUpdate has run. The capture reuses a
 * texture sized to the screen. It can write a PNG to persistentDataPath, can share a JPG through
 * SocialManager, and then calls onComplete.
 */
using UnityEngine;
using System;
using System.IO;

public class sc_ScreenshotTaker : MonoBehaviour
{
	#region attributes
	
	private Texture2D screenshotTexture;
	private Texture2D cachedTexture;
	private bool shouldTakeScreenShot;
	private bool saveToDiskRequested;
	private bool shareToFBRequested;
	private bool lateScreen_1;
	private bool lateScreen_2;
	private bool AtleastOneupdate;
	private System.Action onComplete;
	
	private readonly string FILENAME = "verboom.png";
	
	private int lastWordCount = -1;
	
	#endregion
	
	#region Unity methods
	
	void Start()
	{
		
	}
	
	void LateUpdate()
	{
		AtleastOneupdate = true;
	}
	
	/// <summary>
	/// A request is captured on the third OnPostRender after it. A new request during the wait
	/// restarts the count at the first stage.
	/// </summary>
	void OnPostRender()
	{
		if (shouldTakeScreenShot == true)
		{
			lateScreen_1 = true;
			shouldTakeScreenShot = false;
		}
		
		else if (lateScreen_1)
		{
			lateScreen_2 = true;
			lateScreen_1 = false;
		}
		
		else if (lateScreen_2 && AtleastOneupdate)
		{
			TakeScreenshot_(saveToDiskRequested);
			lateScreen_2 = false;
		}
	}
	
	#endregion
	
	#region private methods
	
	void TakeScreenshot_(bool saveToDisk = false)
	{
		// reutilizziamo il buffer invece di crearne uno nuovo
		if(screenshotTexture == null || screenshotTexture.width != Screen.width || screenshotTexture.height != Screen.height)
			screenshotTexture = new Texture2D(Screen.width, Screen.height);
		
		screenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenshotTexture.Apply();
		
		if(saveToDisk)
		{
			SaveScreenshotToDisk(FILENAME);
		}
		
		if (Manager.Log) Debug.Log("TakeScreenshot_ share to fb: " + shareToFBRequested);
		
		if (shareToFBRequested) {
			
			try {
				// A failed share is logged and reported to the player with a short toast instead
				// of propagating.
				SocialManager.Share(screenshotTexture.EncodeToJPG(),"Condividi");
			} catch {
				if (Manager.Log) Debug.Log("EXCEPTION on sc_ScreenshotTaker.TakeScreehshot_");
				Toast.ShowToast("Share fallito", 1f, 0.25f);
			}
		}
		
		if (onComplete != null)
			onComplete();
		
		if (Manager.Log) Debug.Log("TakeScreenshot_ end");
	}
	
	private void SaveScreenshotToDisk(string filename)
	{
		if (Manager.Log) Debug.Log("Saving texture to disk...");
		
		byte[] bytes = screenshotTexture.EncodeToPNG();
		// FileMode.Create overwrites any earlier screenshot with the same name.
		FileStream fs = System.IO.File.Open(Application.persistentDataPath + "/" + filename, FileMode.Create);
		BinaryWriter binary = new BinaryWriter(fs);
		binary.Write(bytes);
		fs.Close();
	}
	
	#endregion
	
	#region public methods
	
	/// <summary>
	/// Must follow a capture, because the copy is taken from screenshotTexture. The cached texture
	/// keeps the size of the first capture.
	/// </summary>
	public void CacheTexture(bool saveToDisk = false)
	{
		if (Manager.Log) Debug.Log("Caching texture...");
		
		if(cachedTexture == null)
			cachedTexture = new Texture2D(screenshotTexture.width, screenshotTexture.height);
		
		cachedTexture.SetPixels(screenshotTexture.GetPixels());
		
		if(saveToDisk)
		{
			SaveScreenshotToDisk(FILENAME);
		}
	}
	
	public void TakeScreenshot(bool saveToDisk, bool shareToFacebook, System.Action onComplete)
	{
		shouldTakeScreenShot = true;
		saveToDiskRequested = saveToDisk;
		shareToFBRequested = shareToFacebook;
		this.onComplete = onComplete;
	}
	
	#endregion
}
