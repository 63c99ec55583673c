/*
 * Stand-in for UnityEngine.Application, Screen and SystemInfo (the engine is not here): the data folder set by
 * EngineHost.Init, URLs opened recorded for the tests, Quit ending the host loop, a fixed screen and a device id
 * kept in the data folder so it stays the same between runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every URL passed to OpenURL, in order (there is no browser).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static event LogCallback logMessageReceived;
		public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static bool isPlaying { get { return true; } }

		public static void OpenURL(string url) { OpenedURLs.Add(url); }

		/// <summary>Pauses the scripts (OnApplicationPause(true)), as a phone does before it ends an app, then sends OnApplicationQuit and asks the host loop to end.</summary>
		public static void Quit()
		{
			foreach (GameObject go in EngineHost.AllGameObjects())
				EngineHost.Send(go, "OnApplicationPause", true);
			foreach (GameObject go in EngineHost.AllGameObjects())
				EngineHost.Send(go, "OnApplicationQuit", null);
			EngineHost.QuitRequested = true;
		}

		internal static void HostLog(string message, LogType type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null)
				callback(message, "", type);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 320f; } }
	}

	public static class SystemInfo
	{
		internal static string s_DeviceId;

		/// <summary>A random id made once and kept in the data folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null)
				{
					string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
					s_DeviceId = File.Exists(path) ? File.ReadAllText(path).Trim() : Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(path, s_DeviceId);
				}
				return s_DeviceId;
			}
		}
		public static string deviceModel { get { return "Host"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
