/*
 * Stand-in for UnityEngine.Input (the engine is not here): there is no touch screen, so the start feeds one
 * pointer (mouse button 0 and touch 0) and single key presses through HostSetPointer/HostKey; each frame's
 * EngineHost.RunFrame latches them and works out the touch phase.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector2 s_FedPosition, s_Position, s_LastPosition;
		static bool s_FedDown, s_Down, s_WasDown;
		static readonly HashSet<KeyCode> s_FedKeys = new HashSet<KeyCode>(), s_Keys = new HashSet<KeyCode>();

		/// <summary>Moves the one pointer (mouse button 0 and touch 0) and presses or releases it from the next frame.</summary>
		public static void HostSetPointer(Vector2 screenPos, bool down)
		{
			s_FedPosition = screenPos;
			s_FedDown = down;
		}

		/// <summary>Holds the key down for the next frame only.</summary>
		public static void HostKey(KeyCode key) { s_FedKeys.Add(key); }

		internal static void HostReset()
		{
			s_FedDown = s_Down = s_WasDown = false;
			s_FedKeys.Clear();
			s_Keys.Clear();
		}

		internal static void HostLatch()
		{
			s_WasDown = s_Down;
			s_LastPosition = s_Position;
			s_Down = s_FedDown;
			s_Position = s_FedPosition;
			s_Keys.Clear();
			s_Keys.UnionWith(s_FedKeys);
			s_FedKeys.Clear();
		}

		public static Vector3 mousePosition { get { return new Vector3(s_Position.x, s_Position.y, 0f); } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down && !s_WasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Down && s_WasDown; }

		public static int touchCount { get { return s_Down || s_WasDown ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
				throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = !s_Down ? TouchPhase.Ended : !s_WasDown ? TouchPhase.Began : s_Position != s_LastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { position = s_Position, phase = phase };
		}

		/// <summary>A key fed by HostKey is down, and pressed, for that one frame.</summary>
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
		/// <summary>A key by its Unity name ("escape", "joystick button 0", ...).</summary>
		public static bool GetKey(string name)
		{
			KeyCode key;
			return Enum.TryParse(name.Replace(" ", ""), true, out key) && GetKey(key);
		}

		/// <summary>No virtual buttons are set up (the project's input settings are not here): never pressed.</summary>
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
	}
}
