/*
 * The start's settings, read from environment variables, each with a default on this machine.
 */
using System;
using System.IO;

public class Settings
{
	/// <summary>SKI_DATA: the data folder (Application.persistentDataPath: save game, PlayerPrefs, caches).</summary>
	public string DataPath;

	/// <summary>SKI_SERVER: the game server's address; the stand-in runs in-process on this port when it is on 127.0.0.1.</summary>
	public string ServerAddress;

	/// <summary>SKI_FRAME_TIME: seconds of game time per frame of the player loop.</summary>
	public float FrameTime;

	public int ServerPort { get { return new Uri(ServerAddress).Port; } }

	public bool ServerIsLocal { get { return new Uri(ServerAddress).Host == "127.0.0.1" || new Uri(ServerAddress).Host == "localhost"; } }

	public static Settings FromEnvironment()
	{
		Settings settings = new Settings();
		settings.DataPath = Get("SKI_DATA", Path.Combine(Environment.CurrentDirectory, "data"));
		settings.ServerAddress = Get("SKI_SERVER", "http://127.0.0.1:8420/");
		settings.FrameTime = float.Parse(Get("SKI_FRAME_TIME", "0.0333333"), System.Globalization.CultureInfo.InvariantCulture);
		return settings;
	}

	static string Get(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}
}
