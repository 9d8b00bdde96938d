/*
 * Keeps a set of valid words loaded from an asset bundle and answers lookups against it. Init
 * starts a coroutine on the given behaviour that parses a bundled resource; after that, a callback
 * may fetch a remote version number and then a remote bundle whose words are added to the same
 * set. IsReady turns true after the first parse, so lookups work before any remote update arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WordValidator
{
	private static bool inited = false;
	public static bool lastWordWasValid = false;
	public static string lastValidWord = string.Empty;

	private static MonoBehaviour monoB;

	static Dictionary<string, bool> words = new Dictionary<string, bool>();
	
	private static string[] ASSET_BUNDLE_URLS
	{
		get
		{
			
					
				return new string[]{
				"https://levels.example/unity5/IT_AB_android.unity3d",
			};
			
			
		}
	}
	private static readonly string[] VERSION_URLS = new string[] {"https://levels.example/unity5/version.html"};
	private static bool started = false;

	public static string forcedWord = null;
	
	public static bool IsReady { get { return inited; } }
	public static void Init(MonoBehaviour mono, string fileName)
	{
		if (!inited)
		{
			inited = false;
			monoB = mono;
			_Init(fileName);
		}
	}

	private static void _Init(string fileName)
	{


			
			// The network step runs only after the local dictionary is parsed. When a check is due
			// and the device is online, the remote version is fetched and stored; otherwise, or if
			// the reply is not a number, the last stored version is used for the bundle request.
			LoadFromFile(fileName, delegate 
			{
				if (CheckDate() && UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
				{
					if(Manager.Log){
						Debug.Log ("date is ok and have connection, download version number");
					}
					BetterPrefs.SetDateTime( "last_ab_v_check", DateTime.Now);
					new MultiWWW(delegate(WWW result)
					             {
						if (result != null)
						{
							if(Manager.Log){
								Debug.Log ("got new version");
							}
							
							int new_v = 0;
							if (int.TryParse(result.text, out new_v))
							{
								if(Manager.Log){
									Debug.Log ("parsed new version");
								}
								BetterPrefs.SetInt("last_ab_version", new_v);
								new MultiWWW(delegate(AssetBundle asset){
									GotBundleResponse(asset, fileName);}, new_v, ASSET_BUNDLE_URLS);
							}else{
								if(Manager.Log){
									Debug.Log("can't parse version number, use last");
								}
								new MultiWWW(delegate(AssetBundle asset){
									GotBundleResponse(asset, fileName);}, BetterPrefs.GetInt("last_ab_version"), ASSET_BUNDLE_URLS);
							}
						}
					}, VERSION_URLS);

				}
				else
				{
					if(Manager.Log){
						Debug.Log("date is not ok or don't have connection, use last version number");
					}
					new MultiWWW(delegate(AssetBundle asset){
						GotBundleResponse(asset, fileName);}, BetterPrefs.GetInt("last_ab_version"), ASSET_BUNDLE_URLS);
					
					
				}
			});
		
	}

	private static void GotBundleResponse(AssetBundle asset, string fileName){
		if (asset != null)
		{
			if(Manager.Log){
				Debug.Log("got answer from multiWWW");
			}
			ParseRawData(((TextAsset)asset.mainAsset).text);
			asset.Unload(false);
		}
	}

	private static bool CheckDate(){
		// On the first run the new_v flag is unset, so it is set and a check is forced. Afterwards
		// a check is due when the last one is over one day old before a fixed cutoff date, or over
		// seven days old after it; with no stored time the default of eight days ago makes it due.
		if(!BetterPrefs.GetBool("new_v")){
			
			BetterPrefs.SetBool("new_v", true, true);
			return true;
			
		}
		
		if(DateTime.Now < new DateTime(2015, 3, 1)){
			return BetterPrefs.GetDateTime("last_ab_v_check", DateTime.Now.AddDays(-8)).AddDays(1) < DateTime.Now;
		}else{
			return BetterPrefs.GetDateTime("last_ab_v_check", DateTime.Now.AddDays(-8)).AddDays(7) < DateTime.Now;
		}
	}

	private static void LoadFromFile(string fileName, Action callback)
	{
		// While a load is in progress the callback runs at once instead of starting another load;
		// ParseRawData clears the flag when parsing finishes.
		if (started)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		if(Manager.Log){
			Debug.Log("loading from file");
		}
		if (monoB != null)
		{
			monoB.StartCoroutine(_LoadFromFile(fileName, callback));
		}
		started = true;
	}

	private static System.Collections.IEnumerator _LoadFromFile(string fileName, Action callback)
	{
			AssetBundleCreateRequest abReq = AssetBundle.CreateFromMemory(Resources.Load<TextAsset>(fileName).bytes);
			while (!abReq.isDone)
			{
				yield return 0;
			}


		ParseRawData(((TextAsset)abReq.assetBundle.mainAsset).text, callback);
		abReq.assetBundle.Unload(false);

	}

	private static void ParseRawData(string rawData, Action callback = null)
	{
		// Entries are separated by ';' and stored as keys, so duplicates and repeated parses only
		// add words and never remove any.
		string[] dictionary = rawData.Split(';');
		for (int i = 0; i < dictionary.Length; i++)
		{
			words[dictionary[i]] = true;
		}
		inited = true;
		started = false;
		
		if(Manager.Log){
			Debug.Log("Word validator inizialized");
		}

		if (callback != null)
		{
			callback();
		}
	}
	
	
	public static bool IsValid(string word)
	{
		
		if(!inited){
			Debug.LogError("WordValidator not inited.");
			return false;
		}
		// A non-null forcedWord replaces the dictionary, so only that exact word is accepted.
		// Lookups are exact and case-sensitive, and lastValidWord changes only on a match.
		if (forcedWord != null)
			lastWordWasValid = forcedWord.Equals(word);
		else
			lastWordWasValid = words.ContainsKey(word);
		
		if (lastWordWasValid)
			lastValidWord = word;
		
		
		return lastWordWasValid;
	}

}
