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
using Object = UnityEngine.Object;

public class Session
{
	public BootScene.Context	Scene;

	/// <summary>Whether frames take their time on the wall clock too, so that two starts on one machine talk as they run.</summary>
	public bool					RealTime;

	public Session(Settings settings)
	{
		StartServer(settings);
		EngineHost.Init(settings.DataPath);
		EngineHost.FrameTime = settings.FrameTime;
		Scene = BootScene.Build(settings);
		EngineHost.RunFrame();
	}

	public bool Quit { get { return EngineHost.QuitRequested; } }

	/// <summary>
	/// Brings up the game server's stand-in in-process when the server address names this machine, unless it runs
	/// already or another process answers on the port (a second start beside the first).
	/// </summary>
	static void StartServer(Settings settings)
	{
		if (!settings.ServerIsLocal || OnlineServer.GameServer.IsRunning)
		{
			return;
		}
		try
		{
			OnlineServer.GameServer.Start(settings.ServerPort);
		}
		catch (System.Net.HttpListenerException)
		{
		}
	}

	/// <summary>Advances the player loop by whole frames covering the given game seconds.</summary>
	public void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
		for (int i = 0; i < frames && !EngineHost.QuitRequested; ++i)
		{
			EngineHost.RunFrame();
			if (RealTime)
			{
				System.Threading.Thread.Sleep((int)(EngineHost.FrameTime * 1000));
			}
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
		case "click":
			return Click(arg);
		case "type":
			return Type(arg);
		case "back":
			Input.HostKey(KeyCode.Escape);
			Wait(EngineHost.FrameTime);
			return "";
		case "open":
			// A tapped notification or link hands the game its data, as the phone's push service does.
			GoogleCloudMessagingManager.HostReceiveNotification(new Dictionary<string, object> { { "url", arg } });
			Wait(EngineHost.FrameTime);
			return "";
		case "quit":
			Application.Quit();
			return "";
		case "screen":
			return Screen();
		default:
			return "unknown command: " + words[0] + " (wait SECONDS, tap [X Y], press [X Y], release, click NAME [N], type TEXT, back, screen, open URL, quit)\n";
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

	/// <summary>
	/// Presses and clicks the named button (active, not disabled), as a tap on it would. A name with '/' is the end
	/// of the button's path (OWNER/button), for buttons of one name under different owners. A number after the name
	/// takes the Nth of the shown buttons it matches, for tiles of one name in a list; without it, the first.
	/// </summary>
	public string Click(string name)
	{
		int nth = 1;
		int space = name.LastIndexOf(' ');
		if (space > 0 && int.TryParse(name.Substring(space + 1), out int number))
		{
			nth = number;
			name = name.Substring(0, space);
		}
		GameObject target = null;
		int matched = 0;
		foreach (GUIButton button in Object.FindObjectsOfType<GUIButton>())
		{
			if ((button.name == name || name.Contains("/") && PathOf(button.transform).EndsWith("/" + name)) && button.gameObject.activeInHierarchy && !button.IsDisabled && ++matched == nth)
			{
				target = button.gameObject;
				break;
			}
		}
		if (target == null)
		{
			GameObject found = nth == 1 ? GameObject.Find(name) : null;
			if (found == null || found.GetComponent<Collider>() == null && found.GetComponent<UIEventTrigger>() == null)
			{
				return "no button " + name + "\n";
			}
			target = found;
		}
		UICamera.HostClick(target);
		Wait(EngineHost.FrameTime);
		return "";
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>Types text into the selected input field, else the first one shown.</summary>
	public string Type(string text)
	{
		UIInput input = UICamera.selectedObject != null ? UICamera.selectedObject.GetComponent<UIInput>() : null;
		if (input == null)
		{
			input = Object.FindObjectsOfType<UIInput>().FirstOrDefault(i => i.gameObject.activeInHierarchy);
		}
		if (input == null)
		{
			return "no input field shown\n";
		}
		input.value = text;
		Wait(EngineHost.FrameTime);
		return "";
	}

	/// <summary>What a player would see: open screens (top first), showing pieces, clickable buttons, visible label texts.</summary>
	public string Screen()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		List<string> screens = new List<string>();
		for (int i = 0; i < GUIScreenManager.ScreenCount; ++i)
		{
			screens.Add(GUIScreenManager.GetScreen(i).GetType().Name);
		}
		text.AppendLine("screens: " + string.Join(", ", screens));
		text.AppendLine("pieces: " + string.Join(", ", Object.FindObjectsOfType<GUIPiece>().Where(p => p.IsShowing).Select(p => p.GetType().Name).Distinct()));
		text.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<GUIButton>().Where(b => b.gameObject.activeInHierarchy && !b.IsDisabled).Select(b => b.name).Distinct()));
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
		{
			if (label.isActiveAndEnabled && label.finalAlpha > 0f && !string.IsNullOrEmpty(label.text))
			{
				text.AppendLine("  " + label.name + ": " + label.text);
			}
		}
		return text.ToString();
	}
}
