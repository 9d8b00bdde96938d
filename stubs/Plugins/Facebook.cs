// Facebook SDK stand-in: sign-in and the social graph (profile, friends, app requests, pictures, stories) answered from a local data file, and app event logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using Facebook;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public string Text { get; }
	public string Error { get; }
	internal FBResult(string text, string error) { Text = text; Error = error; }
}

// The data file (FACEBOOK_DATA_FILE, else facebook.json in persistentDataPath; first from stubs/Plugins/facebook-seed.json):
// "me" (the device's account), "logged_in", "users" by id (first_name, last_name, email, gender, birthday, "friends" ids, "apprequests" received, "stories").
public static class FB
{
	public const string AppId = "100000000000042";
	const string Picture = "http://graph.facebook.test/picture.png";
	public static bool IsInitialized { get; private set; }
	public static string UserId { get; private set; }
	public static bool IsLoggedIn { get { return UserId != null; } }

	static string DataFile { get { string f = Environment.GetEnvironmentVariable("FACEBOOK_DATA_FILE"); return string.IsNullOrEmpty(f) ? Path.Combine(Application.persistentDataPath, "facebook.json") : f; } }
	static JsonObject Load()
	{
		string f = DataFile;
		if (!File.Exists(f)) f = Path.Combine(Engine.ProjectRoot, "stubs", "Plugins", "facebook-seed.json");
		return File.Exists(f) ? JsonNode.Parse(File.ReadAllText(f)).AsObject() : new JsonObject();
	}
	static void Save(JsonObject data) { File.WriteAllText(DataFile, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true })); }

	// Runs a call against the data file now and answers on a later frame; a failed call answers with an error.
	static void Answer(FacebookDelegate callback, Func<JsonObject, JsonNode> call)
	{
		FBResult r;
		if (Application.internetReachability == NetworkReachability.NotReachable) r = new FBResult(null, "Network not reachable");
		else try
		{
			JsonObject data = Load();
			string text = call(data).ToJsonString();
			Save(data);
			r = new FBResult(text, null);
		}
		catch (Exception e) { r = new FBResult(null, e.Message); }
		Engine.Post(() => callback?.Invoke(r));
	}

	static JsonObject User(JsonObject data, string id) { return data["users"]?[id] as JsonObject ?? throw new InvalidOperationException("(#803) Some of the aliases you requested do not exist: " + id); }
	static JsonObject Me(JsonObject data) { if (UserId == null) throw new InvalidOperationException("An active access token must be used to query information about the current user."); return User(data, UserId); }
	static JsonArray List(JsonObject user, string key) { if (!(user[key] is JsonArray a)) user[key] = a = new JsonArray(); return a; }
	/// <summary>
	/// Every user gets the same picture URL here. The Graph API gives each user their own picture.
	/// </summary>
	static JsonObject PictureData() { return new JsonObject { ["data"] = new JsonObject { ["url"] = Picture, ["is_silhouette"] = false } }; }
	static JsonObject Profile(JsonObject data, string id, string fields)
	{
		JsonObject u = User(data, id), p = new JsonObject();
		foreach (string f in fields.Split(','))
		{
			JsonNode v = f == "id" ? id : f == "name" ? (string)u["first_name"] + " " + (string)u["last_name"] : f == "picture" ? PictureData() : u[f]?.DeepClone();
			if (v != null) p[f] = v;
		}
		return p;
	}

	/// <summary>
	/// onHideUnity is never invoked in this stub. The Facebook SDK calls it when its dialogs hide
	/// or show the game.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Engine.Post(() =>
		{
			JsonObject data = Load();
			IsInitialized = true;
			UserId = data["logged_in"]?.GetValue<bool>() == true ? (string)data["me"] : null;
			onInitComplete?.Invoke();
		});
	}

	public static void Login(string scope, FacebookDelegate callback = null)
	{
		Answer(callback, data =>
		{
			UserId = (string)data["me"];
			data["logged_in"] = UserId != null;
			// Every requested scope is reported as granted, and no dialog is shown. With the
			// Facebook SDK, the user can decline permissions.
			return new JsonObject { ["user_id"] = UserId, ["access_token"] = Guid.NewGuid().ToString("N"), ["granted_scopes"] = scope };
		});
	}

	public static void Logout()
	{
		UserId = null;
		JsonObject data = Load();
		data["logged_in"] = false;
		Save(data);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Answer(callback, data =>
		{
			JsonObject me = Me(data);
			string[] parts = query.Split('?');
			string[] path = parts[0].Trim('/').Split('/');
			var args = System.Web.HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : "");
			string id = path[0] == "me" ? UserId : path[0], edge = path.Length > 1 ? path[1] : null;
			if (method == HttpMethod.DELETE)
			{
				JsonArray requests = List(me, "apprequests");
				JsonNode request = requests.FirstOrDefault(r => (string)r["id"] == id) ?? throw new InvalidOperationException("(#100) Request " + id + " does not exist");
				requests.Remove(request);
				return true;
			}
			JsonObject user = User(data, id);
			if (method == HttpMethod.POST)
			{
				var story = new JsonObject { ["id"] = Guid.NewGuid().ToString("N"), ["action"] = edge, ["created_time"] = DateTime.UtcNow.ToString("s") };
				foreach (var p in formData ?? new Dictionary<string, string>()) story[p.Key] = p.Value;
				List(user, "stories").Add(story);
				return new JsonObject { ["id"] = (string)story["id"] };
			}
			switch (edge)
			{
				case null: return Profile(data, id, args["fields"] ?? "id,name");
				case "picture": return PictureData();
				case "apprequests": return new JsonObject { ["data"] = List(user, "apprequests").DeepClone() };
				case "friends":
					int offset = int.Parse(args["offset"] ?? "0"), limit = int.Parse(args["limit"] ?? "25");
					string[] friends = List(user, "friends").Select(f => (string)f).Where(f => data["users"]?[f] != null).ToArray();
					var result = new JsonObject { ["data"] = new JsonArray(friends.Skip(offset).Take(limit).Select(f => (JsonNode)Profile(data, f, args["fields"] ?? "id,name")).ToArray()), ["summary"] = new JsonObject { ["total_count"] = friends.Length } };
					if (offset + limit < friends.Length) result["paging"] = new JsonObject { ["next"] = "http://graph.facebook.test/" + id + "/friends?fields=" + args["fields"] + "&limit=" + limit + "&offset=" + (offset + limit) };
					return result;
			}
			throw new InvalidOperationException("(#100) Unknown edge /" + edge);
		});
	}

	// Adds the request to each recipient's entry; with no recipients given (the friend picker), to every friend.
	public static void AppRequest(string message, string[] to = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer(callback, file =>
		{
			JsonObject me = Me(file);
			string request = DateTime.UtcNow.Ticks.ToString();
			var sent = new JsonArray();
			foreach (string id in to ?? List(me, "friends").Select(f => (string)f).ToArray())
			{
				List(User(file, id), "apprequests").Add(new JsonObject
				{
					["id"] = request + "_" + id, ["application"] = new JsonObject { ["id"] = AppId },
					["from"] = new JsonObject { ["id"] = UserId, ["name"] = (string)me["first_name"] + " " + (string)me["last_name"] },
					["to"] = new JsonObject { ["id"] = id }, ["message"] = message, ["title"] = title, ["data"] = data, ["created_time"] = DateTime.UtcNow.ToString("s") + "+0000"
				});
				sent.Add(id);
			}
			return new JsonObject { ["request"] = request, ["to"] = sent };
		});
	}

	public static class AppEvents
	{
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB app event " + logEvent + " " + valueToSum + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
		}
		/// <summary>
		/// The parameters argument is ignored, and only the amount and currency are logged.
		/// </summary>
		public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB app purchase " + logPurchase + " " + currency);
		}
	}
}
