/*
 * Builds a GET URL that reports a shared word. It combines the base class's user query string and
 * app version with a fixed social_action of 1, the URL-escaped word and the scene name.
 */
using UnityEngine;

public class Anal_Share : CustomAnalyticsEvent {	
	private string activeSceneName_;
	private string word_ = string.Empty;
	
	public Anal_Share(string sharedWord, string sceneName) {
		word_ = sharedWord;
		activeSceneName_ = sceneName;
	}
	
	public string word {
		get {
			return word_;
		}
	}
	
	public string activeSceneName {
		get {
			return activeSceneName_;
		}
	}
	
	public override string BuildURL(string baseURL) {
		// The base URL is joined to add_social with no separator, so it has to end with one.
		string url = string.Format("{0}add_social?{1}&app_version={2}&social_action={3}&word_shared={4}&app_screen={5}",
			baseURL,
			userData.ToString(),
			appVersion_,
			1,
			WWW.EscapeURL(word_),
			activeSceneName_);
		
		Debug.Log("URL: " + url);
		return url;
	}
}
