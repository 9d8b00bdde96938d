// Stand-in for the Google Play Games bridge plugin (Java class com.VelteVio.GPG.GooglePlayGames): signs in a local
// player (fails with no network) and answers the game by UnitySendMessage to the object named at Init, on the next
// frame, as the plugin does.
// Achievement steps are counted for this session; events and the achievements screen are logged.
using System.Collections.Generic;
using UnityEngine;

[JavaClass("com.VelteVio.GPG.GooglePlayGames")]
public class PlayGamesStandIn : JavaStandIn
{
	public const string PlayerId = "g-local-player", PlayerName = "Giocatore", PlayerPic = "http://play.games.test/player.png";

	string listener;
	bool signedIn;
	readonly Dictionary<string, long> steps = new Dictionary<string, long>();

	public override object CallStatic(string method, object[] args)
	{
		switch (method)
		{
			case "Init":
				listener = (string)args[1];
				Debug.Log("GPG ready, answers to " + listener);
				return null;
			case "IsLoggedIn":
				return signedIn;
			case "Login":
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.Log("GPG sign-in failed: no network");
					Engine.SendMessageNextFrame(listener, "OnConnectionFailed", "NETWORK_ERROR");
					return null;
				}
				signedIn = true;
				Debug.Log("GPG sign-in: " + PlayerName + " (" + PlayerId + ")");
				Engine.SendMessageNextFrame(listener, "OnConnected", "{\"id\":\"" + PlayerId + "\",\"name\":\"" + PlayerName + "\",\"pic\":\"" + PlayerPic + "\"}");
				return null;
			case "IncrementAchievement":
				string id = (string)args[0];
				if (signedIn) steps[id] = (steps.TryGetValue(id, out long n) ? n : 0) + (int)args[1];
				Debug.Log("GPG achievement " + id + (signedIn ? " +" + args[1] + " = " + steps[id] : " refused: not signed in"));
				Engine.SendMessageNextFrame(listener, "OnRequestCompleted", "{\"requestNumber\":\"" + args[2] + "\",\"result\":" + (signedIn ? "true" : "false") + ",\"requestID\":\"" + id + "\"}");
				return null;
			case "SubmitEvent":
				Debug.Log("GPG event " + args[0] + " " + args[1]);
				return null;
			case "ShowAchievementsUI":
				Debug.Log("GPG achievements screen shown");
				return null;
		}
		return base.CallStatic(method, args);
	}
}
