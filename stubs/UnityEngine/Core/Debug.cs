// Engine stand-in: Debug logging, sent to Application.logMessageReceived and, unless Engine.EchoLog is off, to the console.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Lacks Unity's Assert member, so numeric values past Error differ.
	/// </summary>
	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }

		static void Write(LogType type, object message, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			if (Engine.EchoLog) Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			Application.RaiseLog(text, stack ?? "", type);
		}
	}
}
