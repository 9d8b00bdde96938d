// Stand-in for the device's local notifications: the NotificationActivity plugin (com.VelteVio.Notifications) that
// schedules a notification in a numbered slot and clears slots, and the launch payload that the main activity
// (com.VelteVio.GPG.MainActivity) hands over when the game is opened from a notification: the text of LAUNCH_NOTIFICATION.
// Scheduled notifications are kept, as the device's alarms, in notifications.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

[JavaClass("com.VelteVio.Notifications.NotificationActivity")]
public class NotificationActivityStandIn : JavaStandIn
{
	public class Scheduled { public string payload { get; set; } public DateTime at { get; set; } }

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "notifications.json"); } }

	// The notifications waiting, by slot.
	public static Dictionary<int, Scheduled> Pending()
	{
		return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<int, Scheduled>>(File.ReadAllText(FilePath)) : new Dictionary<int, Scheduled>();
	}

	public override object CallStatic(string method, object[] args)
	{
		Dictionary<int, Scheduled> pending = Pending();
		if (method == "ScheduleNotification")
		{
			int slot = (int)args[3];
			pending[slot] = new Scheduled { payload = (string)args[1], at = DateTime.Now.AddMilliseconds((long)args[2]) };
			Debug.Log("notification in slot " + slot + " at " + pending[slot].at.ToString("yyyy-MM-dd HH:mm") + ": " + args[1]);
		}
		else if (method == "ClearAll")
		{
			foreach (int slot in (int[])args[1])
				if (pending.Remove(slot)) Debug.Log("notification in slot " + slot + " cleared");
		}
		else return base.CallStatic(method, args);
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(pending, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		return null;
	}
}

[JavaClass("com.VelteVio.GPG.MainActivity")]
public class MainActivityStandIn : JavaStandIn
{
	public override object CallStatic(string method, object[] args)
	{
		return method == "NotificationData" ? Environment.GetEnvironmentVariable("LAUNCH_NOTIFICATION") : base.CallStatic(method, args);
	}
}
