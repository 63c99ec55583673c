/*
 * Stand-in for UnityEngine.Debug (the engine is not here): logs to the console's error stream, so the start's
 * standard output keeps only the answers to its typed commands.
 */
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string kind, object message, LogType type)
		{
			string text = message != null ? message.ToString() : "Null";
			Console.Error.WriteLine(kind + text);
			Application.HostLog(text, type);
		}

		public static void Log(object message) { Write("", message, LogType.Log); }
		public static void LogWarning(object message) { Write("Warning: ", message, LogType.Warning); }
		public static void LogError(object message) { Write("Error: ", message, LogType.Error); }
		public static void LogException(Exception exception) { Write("Exception: ", exception, LogType.Exception); }
	}
}
