/*
 * One run of the game as the host holds it: the boot scene, the player loop at a fixed frame time, and the typed
 * commands that stand in for the touch screen. The start reads them from standard input; the tests call Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Session
{
	public BootScene.Context	Scene;

	public Session(Settings settings)
	{
		EngineHost.Init(settings.DataPath);
		EngineHost.FrameTime = settings.FrameTime;
		Scene = BootScene.Build(settings);
		EngineHost.RunFrame();
	}

	public bool Quit { get { return EngineHost.QuitRequested; } }

	/// <summary>Advances the player loop by whole frames covering the given game seconds.</summary>
	public void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
		for (int i = 0; i < frames && !EngineHost.QuitRequested; ++i)
		{
			EngineHost.RunFrame();
		}
	}

	/// <summary>Runs one typed command and returns what it prints.</summary>
	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return "";
		}
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0].ToLowerInvariant())
		{
		case "wait":
			Wait(arg.Length > 0 ? float.Parse(arg, CultureInfo.InvariantCulture) : EngineHost.FrameTime);
			return "";
		case "tap":
			Pointer(arg, true);
			Wait(0.1f);
			Pointer(arg, false);
			Wait(EngineHost.FrameTime);
			return "";
		case "press":
			Pointer(arg, true);
			Wait(EngineHost.FrameTime);
			return "";
		case "release":
			Pointer(arg, false);
			Wait(EngineHost.FrameTime);
			return "";
		case "back":
			Input.HostKey(KeyCode.Escape);
			Wait(EngineHost.FrameTime);
			return "";
		case "quit":
			Application.Quit();
			return "";
		case "screen":
			return Screen();
		default:
			return "unknown command: " + words[0] + " (wait SECONDS, tap [X Y], press [X Y], release, click NAME, type TEXT, back, screen, quit)\n";
		}
	}

	static Vector2 s_pointer = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);

	static void Pointer(string arg, bool down)
	{
		string[] xy = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (xy.Length == 2)
		{
			s_pointer = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}
		Input.HostSetPointer(s_pointer, down);
	}

	/// <summary>What a player would see: the frame, and the managers awake.</summary>
	public string Screen()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		return text.ToString();
	}
}
