/*
 * Logs to Android's logcat through android.util.Log with the tag "Unity", at info, error or
 * warning level. It falls back to Unity's Debug log when that Java class can't be created. Each
 * message can begin with a timestamp and the calling method's type and name, followed by the
 * arguments joined with spaces. The Jump variants report the method one frame further up the
 * stack, for calls made from inside a logging wrapper. The enabled, origin and timeStamp flags are
 * static and shared by all callers.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class BetterLog
{
	public static bool enabled = true;

	public static bool origin = true;

	public static bool timeStamp;

	private const string TAG = "Unity";

	private static AndroidJavaClass jc;

	private static void InitJC()
	{
		try
		{
			// On failure jc stays null, so the Java class is looked up again on every later log
			// call.
			BetterLog.jc = new AndroidJavaClass("android.util.Log");
		}
		catch
		{
		}
	}

	private static string ComposeMsg(int originAdd, params object[] pars)
	{
		string text = string.Empty;
		if (BetterLog.timeStamp)
		{
			// The separator is " - " when the origin follows on the same line, and a newline when
			// it doesn't.
			text = string.Concat(new string[]
			{
				text,
				"[",
				DateTime.Now.ToString("HH:mm.ss.fff"),
				"]",
				(!BetterLog.origin) ? "\n" : " - "
			});
		}
		if (BetterLog.origin)
		{
			// Frame 0 is this method, frame 1 is the public Log method and frame 2 is its caller.
			// An originAdd of 1 skips one more frame.
			MethodBase method = new StackFrame(2 + originAdd).GetMethod();
			text = string.Concat(new string[]
			{
				text,
				method.DeclaringType.ToString(),
				".",
				method.Name,
				"\n"
			});
		}
		if (pars != null && pars.Length > 0)
		{
			for (int i = 0; i < pars.Length; i++)
			{
				// Null arguments print as NULL. For example, with both flags on, Log("x", null, 3)
				// called from Foo.Bar gives "[HH:mm.ss.fff] - Foo.Bar\nx NULL 3".
				text = text + ((pars[i] == null) ? "NULL" : pars[i].ToString()) + " ";
			}
		}
		// Removes the trailing space left after the last argument; the newline after the origin
		// stays.
		return text.TrimEnd(new char[]
		{
			' '
		});
	}

	public static void Log(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		string text = BetterLog.ComposeMsg(0, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("i", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.Log(text);
		}
	}

	public static void LogError(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		string text = BetterLog.ComposeMsg(0, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("e", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.LogError(text);
		}
	}

	public static void LogWarning(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		string text = BetterLog.ComposeMsg(0, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("w", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.LogWarning(text);
		}
	}

	public static void LogJump(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		// Passing 1 makes the origin the caller of the method that called LogJump.
		string text = BetterLog.ComposeMsg(1, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("i", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.Log(text);
		}
	}

	public static void LogErrorJump(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		string text = BetterLog.ComposeMsg(1, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("e", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.LogError(text);
		}
	}

	public static void LogWarningJump(params object[] pars)
	{
		if (!BetterLog.enabled)
		{
			return;
		}
		string text = BetterLog.ComposeMsg(1, pars);
		if (BetterLog.jc == null)
		{
			BetterLog.InitJC();
		}
		if (BetterLog.jc != null)
		{
			BetterLog.jc.CallStatic<int>("w", new object[]
			{
				"Unity",
				text
			});
		}
		else
		{
			UnityEngine.Debug.LogWarning(text);
		}
	}
}
