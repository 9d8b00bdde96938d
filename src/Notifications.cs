/*
 * Wraps a native notification class reached through AndroidJavaClass to schedule and cancel local
 * reminder notifications. The native class and the current Unity activity are looked up lazily on
 * first use and kept in static fields, and the activity is passed as the first argument of every
 * native call. Any failure is swallowed silently, so on platforms without the native class every
 * call does nothing.
 */
using System;
using UnityEngine;

public class Notifications
{
	private static AndroidJavaObject context;

	private static AndroidJavaClass jc = null;

	public Notifications()
	{
	}

	/// <summary>
	/// Any exception leaves jc null, so the lookup is tried again on the next call.
	/// </summary>
	private static void Init()
	{
		try
		{
			Notifications.jc = new AndroidJavaClass("com.VelteVio.Notifications.NotificationActivity");
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				Notifications.context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}
		catch
		{
		}
	}

	/// <summary>
	/// Hands all given indexes to the native side in one call; an empty params list passes an empty
	/// array.
	/// </summary>
	public static void ClearAll(params int[] indexes)
	{
		try
		{
			if (Notifications.jc == null)
			{
				Notifications.Init();
			}
			Notifications.jc.CallStatic("ClearAll", new object[]
			{
				Notifications.context,
				indexes
			});
		}
		catch
		{
		}
	}

	/// <summary>
	/// Converts an absolute time to a delay from now. For example, a time 90 seconds ahead becomes
	/// 90000 ms, and a time in the past gives a negative delay.
	/// </summary>
	public static void ScheduleNotification(string notification, DateTime time, int index, bool clearAll = false)
	{
		if (clearAll)
		{
			Notifications.ClearAll(new int[]
			{
				index
			});
		}
		// Passes false because any clearing has already happened above, so the index is not
		// cleared twice.
		Notifications.ScheduleNotification(notification, (long)(time - DateTime.Now).TotalMilliseconds, index, false);
	}

	public static void ScheduleNotification(string notification, long millis, int index, bool clearAll = false)
	{
		if (clearAll)
		{
			Notifications.ClearAll(new int[]
			{
				index
			});
		}
		try
		{
			if (!Manager.Instance.NotificationsEnabled)
			{
				return;
			}
			if (Notifications.jc == null)
			{
				Notifications.Init();
			}
			Notifications.jc.CallStatic("ScheduleNotification", new object[]
			{
				Notifications.context,
				notification,
				millis,
				index
			});
		}
		catch
		{
		}
	}
}
