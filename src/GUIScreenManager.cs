/*
 * The stack of open screens, index 0 on top, reached through static calls. Setting, pushing and
 * popping open and close the screens at once; screens that leave the stack finish their closing
 * transitions here. Each frame the top screen is updated, the back key goes to the showing pieces
 * and then to the top screen, and presses that reach no widget (and swipes made with them) go to
 * the top screen. Input is ignored while the stack is blocked by a screen transition. The initial
 * screen opens at start.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIScreenManager : Singleton<GUIScreenManager>
{
	public UICamera uiCamera;
	/// <summary> The screen opened at start (the title load screen, which routes to the rest). </summary>
	public GUIScreen initialScreen;
	/// <summary> Screen pixels a press must travel to count as a swipe. </summary>
	public float swipeMinDistance = 50.0f;
	/// <summary> Seconds a press may last to count as a swipe. </summary>
	public float swipeMaxDuration = 0.5f;

	private static List<GUIScreen> s_stack = new List<GUIScreen>();
	private static List<GUIScreen> s_closing = new List<GUIScreen>();
	private static int s_fallThroughPressCount = 0;

	private Vector2 m_pressPosition;
	private float m_pressTime;

	public static GUIScreen CurrentScreen { get { return s_stack.Count > 0 ? s_stack[0] : null; } }
	public static int ScreenCount { get { return s_stack.Count; } }
	/// <summary> Presses down that reached no widget. </summary>
	public static int FallThroughPressCount { get { return s_fallThroughPressCount; } }

	/// <summary>
	/// True while a screen in the stack is opening or a screen that left it is still closing.
	/// </summary>
	public static bool IsBlocked
	{
		get
		{
			if (s_closing.Count > 0)
				return true;
			foreach (GUIScreen screen in s_stack)
			{
				if (screen.IsTransitioning)
					return true;
			}
			return false;
		}
	}

	/// <summary> The screen at index i, 0 being the top. </summary>
	public static GUIScreen GetScreen(int i)
	{
		return s_stack[i];
	}

	public static bool IsScreenInStack(GUIScreen screen)
	{
		return s_stack.Contains(screen);
	}

	public static void SetScreen<T>() where T : GUIScreen
	{
		SetScreens(GUIScreen.Get<T>());
	}

	/// <summary>
	/// Replaces the stack, top first. Screens already open stay open; the others are closed or
	/// opened, bottom first.
	/// </summary>
	public static void SetScreens(params GUIScreen[] screens)
	{
		List<GUIScreen> newStack = new List<GUIScreen>(screens);
		for (int i = s_stack.Count - 1; i >= 0; --i)
		{
			GUIScreen screen = s_stack[i];
			if (!newStack.Contains(screen))
			{
				s_stack.RemoveAt(i);
				CloseScreen(screen);
			}
		}
		s_stack = newStack;
		for (int i = s_stack.Count - 1; i >= 0; --i)
		{
			if (!s_stack[i].IsInStack)
				OpenScreen(s_stack[i]);
		}
	}

	public static bool PushScreen<T>() where T : GUIScreen
	{
		return PushScreen(GUIScreen.Get<T>());
	}

	/// <summary> Opens the screen on top; false when it is already in the stack. </summary>
	public static bool PushScreen(GUIScreen screen)
	{
		if (screen == null || s_stack.Contains(screen))
			return false;
		s_stack.Insert(0, screen);
		OpenScreen(screen);
		return true;
	}

	/// <summary> Closes the top screen; false when the stack holds only one. </summary>
	public static bool PopScreen()
	{
		if (s_stack.Count <= 1)
			return false;
		GUIScreen screen = s_stack[0];
		s_stack.RemoveAt(0);
		CloseScreen(screen);
		return true;
	}

	/// <summary> Closes the screens above the given one. </summary>
	public static void PopToScreen(GUIScreen screen)
	{
		if (!s_stack.Contains(screen))
			return;
		while (s_stack[0] != screen)
		{
			GUIScreen top = s_stack[0];
			s_stack.RemoveAt(0);
			CloseScreen(top);
		}
	}

	/// <summary> Replaces the top screen. </summary>
	public static void PopAndPushScreen(GUIScreen screen)
	{
		if (s_stack.Count > 0 && s_stack[0] != screen)
		{
			GUIScreen top = s_stack[0];
			s_stack.RemoveAt(0);
			CloseScreen(top);
		}
		PushScreen(screen);
	}

	private static void OpenScreen(GUIScreen screen)
	{
		s_closing.Remove(screen);
		screen.Open();
	}

	private static void CloseScreen(GUIScreen screen)
	{
		screen.Close();
		if (!s_closing.Contains(screen))
			s_closing.Add(screen);
	}

	//--------------------------------------------------------------------------------------------------
	// Unity

	protected override void Awake()
	{
		base.Awake();
		s_stack.Clear();
		s_closing.Clear();
		s_fallThroughPressCount = 0;

		// Screens and pieces under the UI root register even while their objects are inactive.
		foreach (GUIScreen screen in GetComponentsInChildren<GUIScreen>(true))
		{
			GUIScreen.Register(screen);
		}
		foreach (GUIPiece piece in GetComponentsInChildren<GUIPiece>(true))
		{
			GUIPiece.Register(piece);
		}
	}

	private void Start()
	{
		// Screens awake with the scene; those not opened by now go inactive until opened.
		foreach (GUIScreen screen in GetComponentsInChildren<GUIScreen>(true))
		{
			screen.OnStart();
			if (!screen.IsInStack && !screen.IsClosing)
				screen.gameObject.SetActive(false);
		}
		if (initialScreen && s_stack.Count == 0)
		{
			SetScreens(initialScreen);
		}
	}

	private void OnEnable()
	{
		Location.OriginChanged += OnLocationOriginChanged;
	}

	private void OnDisable()
	{
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		foreach (GUIScreen screen in s_stack.ToArray())
		{
			screen.OnLocationOriginChanged(offset);
		}
	}

	private void Update()
	{
		UpdateInput();

		for (int i = s_closing.Count - 1; i >= 0; --i)
		{
			if (i < s_closing.Count && s_closing[i].UpdateClosing())
				s_closing.Remove(s_closing[i]);
		}

		GUIScreen[] stack = s_stack.ToArray();
		for (int i = stack.Length - 1; i >= 0; --i)
		{
			if (s_stack.Contains(stack[i]))
				stack[i].UpdateState(stack[i] == CurrentScreen);
		}
	}

	private void UpdateInput()
	{
		GUIScreen top = CurrentScreen;
		bool blocked = IsBlocked;

		if (Input.GetKeyDown(KeyCode.Escape) && !blocked && top)
		{
			if (!GUIPiece.OnBackShowingPieces())
				top.OnBack();
		}

		// A press with no widget under it falls through to the screen.
		if (Input.GetMouseButtonDown(0))
		{
			s_fallThroughPressCount++;
			m_pressPosition = Input.mousePosition;
			m_pressTime = Time.realtimeSinceStartup;
			if (top && !blocked)
				top.OnPress(true);
		}
		else if (Input.GetMouseButtonUp(0) && s_fallThroughPressCount > 0)
		{
			s_fallThroughPressCount--;
			if (top && !blocked)
			{
				top.OnPress(false);

				Vector2 move = (Vector2)Input.mousePosition - m_pressPosition;
				if (move.magnitude >= swipeMinDistance && Time.realtimeSinceStartup - m_pressTime <= swipeMaxDuration)
				{
					if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
						top.OnGesture(move.x > 0 ? GUIGestureType.SwipeRight : GUIGestureType.SwipeLeft);
					else
						top.OnGesture(move.y > 0 ? GUIGestureType.SwipeUp : GUIGestureType.SwipeDown);
				}
			}
		}
	}
}
