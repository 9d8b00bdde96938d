// App42 stand-in: the backend client (App42API, callbacks, exceptions, users, push) over a small data server kept in one JSON file.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.util;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack { void OnSuccess(object response); void OnException(Exception ex); }
	public class App42Exception : Exception { public App42Exception(string message) : base(message) { } }
	public class App42NotFoundException : App42Exception { public App42NotFoundException(string message) : base(message) { } }

	public static class App42API
	{
		static bool initialized;
		/// <summary>
		/// Both keys are ignored in this stub, so any pair makes the client ready; App42's own SDK
		/// uses the API key and secret key to sign each request, so wrong keys fail there.
		/// </summary>
		public static void Initialize(string apiKey, string secretKey) { initialized = true; }
		public static storage.StorageService BuildStorageService() { Check(); return new storage.StorageService(); }
		public static user.UserService BuildUserService() { Check(); return new user.UserService(); }
		public static pushNotification.PushNotificationService BuildPushNotificationService() { Check(); return new pushNotification.PushNotificationService(); }
		static void Check() { if (!initialized) throw new App42Exception("App42API is not initialized"); }
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.util
{
	// The server's data: read at each request and written after it, so installs may share the file (APP42_DATA_FILE).
	static class Server
	{
		static string DataFile { get { string f = Environment.GetEnvironmentVariable("APP42_DATA_FILE"); return string.IsNullOrEmpty(f) ? Path.Combine(Application.persistentDataPath, "app42.json") : f; } }
		static JsonObject Load()
		{
			string f = DataFile;
			if (!File.Exists(f)) f = Path.Combine(Engine.ProjectRoot, "stubs", "Plugins", "app42-seed.json");
			return File.Exists(f) ? JsonNode.Parse(File.ReadAllText(f)).AsObject() : new JsonObject();
		}
		// Runs a request now and answers on a later frame, as a network call does.
		public static void Call(App42CallBack callback, Func<JsonObject, object> request)
		{
			object result = null;
			Exception error = null;
			if (Application.internetReachability == NetworkReachability.NotReachable) error = new App42Exception("Network not reachable");
			else try
			{
				JsonObject data = Load();
				result = request(data);
				File.WriteAllText(DataFile, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (Exception e) { error = e as App42Exception ?? new App42Exception(e.Message); }
			Engine.Post(() => { if (error != null) callback.OnException(error); else callback.OnSuccess(result); });
		}
		public static JsonObject Obj(JsonObject parent, string key) { if (!(parent[key] is JsonObject o)) parent[key] = o = new JsonObject(); return o; }
		public static JsonArray Arr(JsonObject parent, string key) { if (!(parent[key] is JsonArray a)) parent[key] = a = new JsonArray(); return a; }
		public static string Text(JsonNode n) { return n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString(); }
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.user
{
	public class User { public string userName, email; }

	public class UserService
	{
		public void CreateUser(string userName, string password, string emailAddress, App42CallBack callback)
		{
			if (emailAddress == null || !Regex.IsMatch(emailAddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw new App42Exception("EmailAddress is Not Valid");
			Server.Call(callback, data =>
			{
				JsonObject users = Server.Obj(data, "users");
				if (users.ContainsKey(userName)) throw new App42Exception("UserName '" + userName + "' already exists");
				users[userName] = new JsonObject { ["email"] = emailAddress, ["password"] = password };
				return new User { userName = userName, email = emailAddress };
			});
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.push
{
	public class PushNotification { public string userName, deviceToken, channelName, message; }
}

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
	using push;

	// Keeps what it is given (tokens, channels, sent messages) and delivers a message to the user's devices.
	public class PushNotificationService
	{
		// A message for a user goes to each of that user's device tokens (the device push plugin's stand-in listens).
		public static event Action<string, string> Delivered;

		public void StoreDeviceToken(string userName, string deviceToken, string deviceType, App42CallBack callback)
		{
			Server.Call(callback, data => { Server.Obj(Server.Obj(data, "devices"), userName)[deviceToken] = deviceType; return new PushNotification { userName = userName, deviceToken = deviceToken }; });
		}
		public void DeleteDeviceToken(string userName, string deviceToken, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				if (!Server.Obj(Server.Obj(data, "devices"), userName).Remove(deviceToken)) throw new App42NotFoundException("Device token " + deviceToken + " of user " + userName + " not found");
				return new PushNotification { userName = userName, deviceToken = deviceToken };
			});
		}
		public void SubscribeToChannel(string channel, string userName, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				JsonArray users = Server.Arr(Server.Obj(data, "channels"), channel);
				if (!users.Any(u => Server.Text(u) == userName)) users.Add(userName);
				return new PushNotification { userName = userName, channelName = channel };
			});
		}
		public void SendPushMessageToUser(string userName, string message, App42CallBack callback)
		{
			Server.Call(callback, data =>
			{
				Server.Arr(data, "sent").Add(new JsonObject { ["user"] = userName, ["message"] = message, ["date"] = DateTime.UtcNow.ToString("o") });
				if (data["devices"]?[userName] is JsonObject tokens) foreach (var t in tokens) Delivered?.Invoke(t.Key, message);
				return new PushNotification { userName = userName, message = message };
			});
		}
	}
}
