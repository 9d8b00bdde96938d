/*
 * Moves level data between a remote server, an encrypted local cache under the persistent data
 * path, and the game scene. A single level is fetched as JSON and cached only when its
 * LevelVersion is newer than the cached copy, while a bundle of all levels is fetched when a
 * remote number exceeds the one in PlayerPrefs. CheckDownloadedLevel reads back what either path
 * wrote.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using SimpleJSON;

public static class LevelLoader
{
	/// <summary>
	/// The level index is written to the match manager before the scene load is requested; the ad
	/// calls are skipped when no banner manager instance exists.
	/// </summary>
	public static void LoadLevel(int levelNumber)
	{
		MatchManager.Instance.levelNumber = levelNumber;

		if(BannerManager.Instance != null){
			BannerManager.allowInterstitial = true;
			BannerManager.Instance.LoadInterstitial();
			BannerManager.Instance.ShowBanner();
		}
		Application.LoadLevel("Game");
	}

	private static string LEVEL_FILENAME_PREFIX = "level_";
	private static readonly string DOWNLOADED_LEVELS_FILE_EXTENSION = ".vbl"; //"Verboom Level"
	private static readonly string DOWNLOADED_LEVELS_URL = "http://levels.example/DownloadableLevels/";
	/// <summary>
	/// One flag per level, set as soon as a download for that level is started, whether or not it
	/// later succeeds.
	/// </summary>
	public static bool[] onlineLevelCheck = new bool[PathManager.NUM_OF_LEVELS];
	private static bool encryptedLevelData = true;

	private static string versionUrl = "http://levels.example/DownloadableLevels/version.html";

	public static void DownloadOnlineLevel(int levelNumber, MonoBehaviour callingScript, Action onComplete)
	{
		callingScript.StartCoroutine(DownloadOnlineLevel_(levelNumber, onComplete));
		onlineLevelCheck[levelNumber] = true;
	}	

	private static IEnumerator DownloadOnlineLevel_(int levelNumber, Action onComplete)
	{
		// Remote file names are one-based: level index 0 is requested as level_1.txt and cached as
		// level_1 with the downloaded-levels extension.
		WWW w = new WWW(DOWNLOADED_LEVELS_URL + LEVEL_FILENAME_PREFIX + (levelNumber + 1).ToString() + ".txt");
		yield return w;
		if (w != null && string.IsNullOrEmpty(w.error))
		{
			if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Levels/"))
			{
				System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Levels/");
			}
			
			string filePath = Application.persistentDataPath + "/Levels/" + LEVEL_FILENAME_PREFIX + (levelNumber + 1).ToString() + DOWNLOADED_LEVELS_FILE_EXTENSION;
			// Stays -1 when there is no cached file or it cannot be read, decrypted or parsed,
			// which forces the download to be written.
			int currentLevelVersion = -1;

			
			string data = string.Empty;

			if (File.Exists(filePath))
			{
				StreamReader sr = new StreamReader(filePath);
				if (sr != null)
				{

					try{
						data = sr.ReadLine();
						
						if (encryptedLevelData)
						{
							data = BetterPrefs.Decrypt(data);
						}
						
						sr.Close();
						
						var json = JSON.Parse(data);
						if (json["LevelVersion"] != null)
						{
							currentLevelVersion = json["LevelVersion"].AsInt;
						}
						
						Debug.Log ("DONE 1");
					}
					catch
					{
						sr.Close();
						currentLevelVersion = -1;
					}		
				}
				
			}
			try{

				data = w.text.ToString();
				// Undoes string-escaping of nested JSON: escaped quotes become plain quotes, and
				// quotes just outside braces or brackets are dropped, so an object or array stored
				// as a quoted string parses as a real object or array.
				data = data.Replace("\\\"", "\"").Replace("\"{", "{").Replace("\"[", "[").Replace("}\"", "}").Replace("]\"", "]");
				var json = JSON.Parse(data);
				
				// Example: cached LevelVersion 3 and remote 4 overwrite the file, while remote 3
				// keeps it; a remote file without LevelVersion replaces only a missing or
				// unreadable cache.
				if (currentLevelVersion == -1 || (json["LevelVersion"] != null && json["LevelVersion"].AsInt > currentLevelVersion))
				{
					StreamWriter sw = new StreamWriter(filePath);
					if (sw != null)
					{
						
						
						if (encryptedLevelData)
						{
							data = BetterPrefs.Encrypt(data);
						}
						
						sw.WriteLine(data);
						sw.Close();
					}
				}
			}catch{


			}
		}
		
		// Runs after success and failure alike, so the callback does not tell whether a new file
		// was written.
		if (onComplete != null)
		{
			onComplete();
		}
	}
		 
	/// <summary>
	/// Returns the first line of the cached file, decrypted when encryption is on, or an empty
	/// string when no file exists, which GetLevelRules takes as the cue to use built-in data.
	/// </summary>
	public static string CheckDownloadedLevel(int levelNumber)
	{
		string data = string.Empty; 
		
		string filePath = Application.persistentDataPath + "/Levels/" + LEVEL_FILENAME_PREFIX + (levelNumber + 1).ToString() + DOWNLOADED_LEVELS_FILE_EXTENSION;
		if (File.Exists(filePath))
		{
			StreamReader sr = new StreamReader(filePath);
			if (sr != null)
			{
				
				data = sr.ReadLine();
				
				sr.Close();
				
			}
			
		}
		
		
		if (encryptedLevelData &&  !string.IsNullOrEmpty(data))
		{
			data = BetterPrefs.Decrypt(data);
		}
		
		
		return data;
	}

	//Check dei file online e download
	public static void DownloadLevelsAssetBundle(MonoBehaviour callingObject, Action onFinished)
	{
		string url = string.Empty;

		url = "http://levels.example/DownloadableLevels/verboomlevels_android.unity3d";
		
		if (!String.IsNullOrEmpty(url))
		{
			callingObject.StartCoroutine(DownloadAssetBundle_(url, onFinished));
		}
		else
		{
			if (onFinished != null)
			{
				onFinished();
			}
		}
		
	}

	private static IEnumerator DownloadAssetBundle_(string url, Action onFinished)
	{
		AssetBundle bundle = null;
		int version = 0;

		WWW w = new WWW(versionUrl);

		yield return w;
		if (String.IsNullOrEmpty(w.error))
		{
			int.TryParse(w.text, out version);
		}

		Debug.Log("Requested level version: " + version);

		// -1 means no bundle has been saved yet; since a failed version request leaves version at
		// 0, a first run still attempts the download.
		int currentVersion = PlayerPrefs.GetInt("ab_levelsVersion", -1);
		Debug.Log("currentVersion:" + currentVersion);
		if (version > currentVersion)
		{
			Debug.Log("Dowloading levels...");
			
			bool allOK = true;
			
			// The version is passed as the cache key, so a higher remote number fetches a fresh
			// bundle rather than reusing a cached one.
			w = WWW.LoadFromCacheOrDownload(url, version);
			yield return w;

				if (String.IsNullOrEmpty(w.error) && w.assetBundle != null)
			{
				bundle = w.assetBundle;
				
				var levels = bundle.LoadAllAssets<TextAsset>();
				// Unloading with false releases the bundle but keeps the text assets already
				// loaded from it, which the loop below still reads.
				bundle.Unload(false);
				if (levels.Length > 0)
				{
					Debug.Log("Levels received: " + levels.Length);
					if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Levels/"))
					{
						System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Levels/");
					}

					string levelsDir = Path.GetFullPath(Application.persistentDataPath + "/Levels/");

					foreach (TextAsset l in levels)
					{
						string filePath = Application.persistentDataPath + "/Levels/" + l.name + DOWNLOADED_LEVELS_FILE_EXTENSION;						
						// Skips any asset name that would resolve outside the Levels directory,
						// such as one with parent-directory segments.
						if (!Path.GetFullPath(filePath).StartsWith(levelsDir, StringComparison.Ordinal))
						{
							Debug.Log("ERROR!!! (download levels)");
							allOK = false;
							continue;
						}
						string data = string.Empty;

						data = l.text.ToString();
						data = data.Replace("\\\"", "\"").Replace("\"{", "{").Replace("\"[", "[").Replace("}\"", "}").Replace("]\"", "]");
					
						try{
							var json = JSON.Parse(data);

							StreamWriter sw = new StreamWriter(filePath);
							if (sw != null)
							{
								if (encryptedLevelData)
								{
									data = BetterPrefs.Encrypt(data);
								}
								
								sw.WriteLine(data);
								Debug.Log("WRITING " + filePath);
								sw.Close();
							}
						}
						catch
						{
							Debug.Log("ERROR!!! (download levels)");
							allOK = false;
						}
					}
				}
			}
			else
			{
				allOK = false;
			}

			// The stored version advances only when every level was written, so any failure makes
			// the next run request the bundle again.
			if (allOK)
			{
				Debug.Log("DONE! Setting current version to: " + version);
				PlayerPrefs.SetInt("ab_levelsVersion", version);
			}
		}

		if (onFinished != null)
		{
			onFinished();
		}
	}
}
