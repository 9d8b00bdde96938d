/*
 * Static bridge to a native Google Play Games plugin class: each call forwards to a static Java
 * method, and results come back as Unity messages to a hidden, persistent
 * GooglePlayGamesEventManager whose methods parse the JSON payloads. Init must run first; until
 * then every other method logs an error and does nothing. One-shot operations keep a single
 * pending callback per kind, which a newer call overwrites and the reply clears. Score and
 * achievement calls instead tag each request with a number from lastRequest, and keep their
 * callbacks in a dictionary until OnRequestCompleted matches that number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GooglePlayGames
{
	/// <summary>
	/// Null until Init runs; every method uses it as the check for initialization.
	/// </summary>
	static AndroidJavaObject jc;
	static GooglePlayGamesEventManager em;
	
	public static readonly string COINS_IN = "YOUR_COINS_IN_EVENT_ID";
	public static readonly string COINS_OUT = "YOUR_COINS_OUT_EVENT_ID";
	
	public static bool IsLoggedIn
	{
		get
		{
			if(jc == null)
			{
				Debug.LogError("GooglePlayGames - Call Init first");
				return false;
			}
			return jc.CallStatic<bool>("IsLoggedIn");
		}
	}
	
	/// <summary>
	/// Request counter: the first request gets long.MinValue + 1, and each later call adds one.
	/// </summary>
	static long lastRequest = long.MinValue;
	
	public static void Init(Action callback = null)
	{
		if(jc == null)
		{
			// The object's name is passed to native Init as the target for replies, and
			// DontDestroyOnLoad keeps the object alive across scene loads so that late replies
			// still arrive.
			GameObject go = new GameObject("GooglePlusEventListener");
			GameObject.DontDestroyOnLoad(go);
			em = go.AddComponent<GooglePlayGamesEventManager>();
			
			jc = new AndroidJavaClass("com.VelteVio.GPG.GooglePlayGames");
			
			AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject playerActivityContext = playerActivity.GetStatic<AndroidJavaObject>("currentActivity");
			
			jc.CallStatic("Init", playerActivityContext, go.name);
			
			// The callback runs as soon as native Init returns, not after any sign-in; a second
			// Init does nothing and never calls back.
			if(callback != null) callback ();
		}
	}
	
	public static void Login(Action<bool, string, string, string> callback = null)
	{
		if(jc != null)
		{
			// Only one login callback is held; calling Login again before a reply replaces the
			// earlier one.
			em.loginCallback = callback;
			jc.CallStatic("Login");
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void Logout()
	{
		if(jc != null)
			jc.CallStatic("Logout");
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void RevokePermissions()
	{
		if(jc != null)
			jc.CallStatic("RevokePermissions");
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void GetFriends(Action<List<GooglePlusFriend>> callback = null)
	{
		if(jc != null)
		{
			em.gotFriendsCallback = callback;
			jc.CallStatic("GetFriends");
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void Share(string text, string url, Action<bool> callback = null)
	{
		if(jc != null)
		{
			em.shareCallback = callback;
			jc.CallStatic("Share", text, url);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void SendScore(string leaderboard, long score, System.Action<string, object> callback = null)
	{
		if(jc != null)
		{
			// The pre-increment assigns the number before use; for example, with lastRequest at 4
			// this request gets 5, and the reply must carry requestNumber 5 to reach the callback.
			long i = ++lastRequest;
			// Without a callback no entry is stored, and OnRequestCompleted ignores the reply.
			if(callback != null)
				em.requestCallbacks[i] = callback;
			jc.CallStatic("SendScore", leaderboard, score, i);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void UnlockAchievement(string achievement, System.Action<string, object> callback = null)
	{
		if(jc != null)
		{
			long i = ++lastRequest;
			if(callback != null)
				em.requestCallbacks[i] = callback;
			jc.CallStatic("UnlockAchievement", achievement, i);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	/// <summary>
	/// Sends the value with no request number and no callback.
	/// </summary>
	public static void SubmitEvent(string eventID, int value)
	{
		if(jc != null)
		{
			jc.CallStatic("SubmitEvent", eventID, value);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void IncrementAchievement(string achievement, int increment, System.Action<string, object> callback = null)
	{
		if(jc != null)
		{
			long i = ++lastRequest;
			if(callback != null)
				em.requestCallbacks[i] = callback;
			jc.CallStatic("IncrementAchievement", achievement, increment, i);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void GetAchievements(Action<List<GoogleAchievement>> callback = null)
	{
		if(jc != null)
		{
			em.gotAchievementsCallback = callback;
			jc.CallStatic("GetAchievements");
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void RevealAchievement(string achievement, Action<string, object> callback = null)
	{
		if(jc != null)
		{
			long i = ++lastRequest;
			if(callback != null)
				em.requestCallbacks[i] = callback;
			jc.CallStatic("RevealAchievement", achievement, i);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void ShowLeaderboardUI(string leaderboard = null)
	{
		if(jc != null)
		{
			// A null leaderboard opens the list of all leaderboards; a name opens that one board.
			if(leaderboard == null)
				jc.CallStatic("ShowLeaderboardsUI");
			else
				jc.CallStatic("ShowLeaderboardUI", leaderboard);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void ShowAchievementsUI()
	{
		if(jc != null)
		{
			jc.CallStatic("ShowAchievementsUI");
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void LoadCloud(Action<string> onSuccess = null, Action<string, string> onConflict = null)
	{
		if(jc != null)
		{
			em.cloudLoadCallback = onSuccess;
			// Both callbacks are stored here; OnCloudLoad clears both, and OnCloudConflict clears
			// both only when its payload has both versions.
			em.cloudConflictCallback = onConflict;
			jc.CallStatic("LoadCloud");
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void SaveCloud(string data, Action<bool> callback = null)
	{
		if(jc != null)
		{
			em.cloudSaveCallback = callback;
			jc.CallStatic("SaveCloud", data);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	public static void ResolveConflictCloud(string data, Action<bool> callback = null)
	{
		if(jc != null)
		{
			// Uses the same slot as SaveCloud, so the reply goes through OnCloudSave, and a
			// pending SaveCloud callback is replaced.
			em.cloudSaveCallback = callback;
			jc.CallStatic("ResolveConflictCloud", data);
		}
		else
			Debug.LogError("GooglePlayGames - Call Init first");
	}
	
	private class GooglePlayGamesEventManager : MonoBehaviour
	{
		public Action<bool,string,string,string> loginCallback;
		public Action<string> cloudLoadCallback;
		public Action<bool> cloudSaveCallback;
		public Action<string,string> cloudConflictCallback;
		public Action<List<GooglePlusFriend>> gotFriendsCallback;
		public Action<List<GoogleAchievement>> gotAchievementsCallback;
		public Action<bool> shareCallback;
		
		/// <summary>
		/// Pending per-request callbacks keyed by request number; an entry is removed only when a
		/// matching reply arrives.
		/// </summary>
		public Dictionary<long, Action<string, object>> requestCallbacks = new Dictionary<long, Action<string, object>>();
		
		void OnConnected (string userData)
		{
			JSONNode data = JSON.Parse(userData);
			
			if(Manager.Log) Debug.Log ("connected"); 
			
			// Any missing field fails the whole login; the callback then gets false, with the same
			// error text in all three string slots.
			if(data == null || data["id"] == null || data["name"] == null || data["pic"] == null)
			{
				if(loginCallback != null) loginCallback(false,"error parsing response data","error parsing response data","error parsing response data");
				// Clearing the callback after the call makes each login callback fire at most
				// once.
				loginCallback = null;
			}
			else
			{
				if(loginCallback != null) loginCallback(true, data["id"].Value, data["name"].Value, data["pic"].Value);
				loginCallback = null;
			}
		}
		
		void OnDisconnected(string data)
		{}
		
		void OnConnectionFailed (string error)
		{
			if(Manager.Log) Debug.Log ("connection failed"); 
			
			if(loginCallback != null) loginCallback(false,error,error,error);
			loginCallback = null;
		}
		
		void GotFriends (string friendsJSON)
		{
			List<GooglePlusFriend> friends = new List<GooglePlusFriend>();
			
			JSONNode data = JSON.Parse(friendsJSON);
			
			// A payload without "friends" still answers with an empty list.
			if(data["friends"] == null)
			{
				if(gotFriendsCallback != null) gotFriendsCallback(friends);
				gotFriendsCallback = null;
				return;
			}
			
			foreach(JSONNode friend in data["friends"].AsArray)
			{
				friends.Add(new GooglePlusFriend(
					friend["id"].Value, 
					friend["name"].Value, 
					friend["pic"].Value
				));
			}
			
			if(gotFriendsCallback != null) gotFriendsCallback(friends);
			gotFriendsCallback = null;
		}
		
		void GotAchievements (string listJSON)
		{
			List<GoogleAchievement> achievements = new List<GoogleAchievement> ();
			
			JSONNode data = JSON.Parse(listJSON);
			
			if(data["achievements"] == null)
			{
				if(gotAchievementsCallback != null) gotAchievementsCallback(achievements);
				gotAchievementsCallback = null;
				return;
			}
			
			foreach(JSONNode achievement in data["achievements"].AsArray)
			{
				// Type 1 entries carry step counts and type 0 entries carry an unlocked flag;
				// entries of any other type are skipped.
				if(achievement["type"].AsInt == 1)
				{
					achievements.Add(new GoogleAchievement(
						achievement["id"].Value,
						achievement["name"].Value,
						achievement["type"].AsInt,
						achievement["steps"].AsInt,
						achievement["total_steps"].AsInt
						));
				}
				else if(achievement["type"].AsInt == 0)
				{
					achievements.Add(new GoogleAchievement(
						achievement["id"].Value,
						achievement["name"].Value,
						achievement["type"].AsInt,
						achievement["unlocked"].AsBool
						));
				}
			}
			
			if(gotAchievementsCallback != null) gotAchievementsCallback(achievements);
			gotAchievementsCallback = null;
		}
		
		void OnRequestCompleted(string response)
		{
			Response res = new Response(response);
			
			// A reply whose number has no entry, such as one for a request sent without a
			// callback, is ignored.
			if(requestCallbacks.ContainsKey(res.requestNumber))
			{
				// The callback gets the request ID from the payload and the boolean result, boxed
				// as object.
				requestCallbacks[res.requestNumber](res.ID, res.success);
				requestCallbacks.Remove(res.requestNumber);
			}
		}
		
		void OnCloudLoad(string data)
		{
			JSONNode load = JSON.Parse(data);
			
			string savedString = load["data"].Value;
			
			if(cloudLoadCallback != null) cloudLoadCallback(savedString);
			cloudLoadCallback = null;
			// A successful load also cancels the pending conflict callback.
			cloudConflictCallback = null;
		}
		
		void OnCloudSave(string response)
		{
			// Only the exact string "true" counts as success; anything else, including "True",
			// reports false.
			bool success = response.Equals("true");
			
			if(cloudSaveCallback != null) cloudSaveCallback(success);
			cloudSaveCallback = null;
		}
		
		void OnCloudConflict(string conf)
		{
			JSONNode conflict = JSON.Parse(conf);
			
			// If either version is missing, nothing is called and both callbacks stay pending.
			if(conflict["server"] != null  && conflict["local"] != null)
			{
				string local = conflict["local"].Value;
				string server = conflict["server"].Value;
				
				if(cloudConflictCallback != null) cloudConflictCallback(local, server);
				cloudLoadCallback = null;
				cloudConflictCallback = null;
			}
		}
		
		void OnShared(string response)
		{
			bool success = response.Equals("true");
			
			if(shareCallback != null) shareCallback(success);
			shareCallback = null;
		}
		
		private class Response
		{
			public long requestNumber;
			public bool success;
			public string ID;
			
			public Response(string r)
			{
				JSONNode response = JSON.Parse(r);
				
				// long.Parse throws unless requestNumber holds integer text, so a malformed reply
				// stops before any callback runs.
				requestNumber = long.Parse(response["requestNumber"].Value);
				success = response["result"].AsBool;
				ID = response["requestID"].Value;
			}
		}
	}
}
