/*
 * Base of every screen on GUIScreenManager's stack. The manager drives the lifecycle: Open runs
 * OnOpening and shows the screen's transitions, the screen counts as opened once they have ended,
 * OnUpdate runs each frame while it is the top screen, and Close runs OnClosing, then
 * OnClosingUpdate each frame until the transitions have hidden, then OnClosed. Each step raises
 * the matching event. A screen's object is active only while it is open or closing. Screens
 * register by type for Get<T>() (the manager registers the inactive ones).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIScreen : MonoBehaviour
{
	private enum State
	{
		Closed,
		Opening,
		Opened,
		Closing
	}

	private static Dictionary<Type, GUIScreen> s_screens = new Dictionary<Type, GUIScreen>();

	/// <summary> Transitions shown on opening (those with autoShow) and hidden on closing. </summary>
	public GUITransition[] transitions = new GUITransition[0];
	/// <summary> Music the screen plays, if it plays any. </summary>
	public Sound music;
	/// <summary> Where the commentator stands while this screen is on top. </summary>
	public Transform commentatorPosition;

	public Action<GUIScreen> Opening;
	public Action<GUIScreen> Opened;
	public Action<GUIScreen> Closing;
	public Action<GUIScreen> Closed;

	/// <summary> Key under which screens duck the world's audio. </summary>
	protected string AudioDuckGroupName { get { return "screen_" + name; } }

	private State m_state = State.Closed;
	private float m_openTime;

	/// <summary>
	/// The registered screen of type T (or the first registered screen that is a T).
	/// </summary>
	public static T Get<T>() where T : GUIScreen
	{
		GUIScreen screen;
		if (s_screens.TryGetValue(typeof(T), out screen) && screen)
		{
			return (T)screen;
		}
		foreach (GUIScreen s in s_screens.Values)
		{
			if (s is T && s)
			{
				return (T)s;
			}
		}
		return null;
	}

	/// <summary> On top of the stack and not closing: a screen covered by another (the game under its pause or intro) is not open. </summary>
	public bool IsOpen { get { return IsInStack && GUIScreenManager.CurrentScreen == this; } }
	/// <summary> In the stack and not closing. </summary>
	internal bool IsInStack { get { return m_state == State.Opening || m_state == State.Opened; } }
	public bool IsClosing { get { return m_state == State.Closing; } }
	/// <summary> Opening or closing, until the screen's transitions have ended. </summary>
	public bool IsTransitioning { get { return m_state == State.Closing || (m_state == State.Opening && AreTransitionsAnimating()); } }
	/// <summary> Unscaled seconds since the screen was opened. </summary>
	public float TimeSinceOpen { get { return Time.realtimeSinceStartup - m_openTime; } }

	public virtual bool ShouldLookAtUICamera { get { return false; } }
	public virtual bool AutoSelectButtons { get { return true; } }
	public virtual bool AllowFlipCommentatorHorizontal { get { return false; } }
	public virtual Transform CurrentCommentatorPosition { get { return commentatorPosition; } }

	public virtual void OnStart() {}
	public virtual void OnOpening() {}
	public virtual void OnOpened() {}
	public virtual void OnUpdate() {}
	public virtual void OnClosing() {}
	public virtual void OnClosingUpdate() {}
	public virtual void OnClosed() {}

	/// <summary> The back key; true when the screen used it. </summary>
	public virtual bool OnBack() { return false; }
	/// <summary> A press that reached no widget. </summary>
	public virtual void OnPress(bool isPressed) {}
	public virtual void OnGesture(GUIGestureType gesture) {}
	public virtual void OnLocationOriginChanged(Vector3 offset) {}
	public virtual bool UseCameraShake() { return true; }

	/// <summary>
	/// Called on each screen in the stack, top first; the first that returns true owns the camera.
	/// </summary>
	public virtual bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		return false;
	}

	protected virtual void Awake()
	{
		Register(this);
	}

	internal static void Register(GUIScreen screen)
	{
		s_screens[screen.GetType()] = screen;
	}

	//--------------------------------------------------------------------------------------------------
	// Driven by GUIScreenManager.

	internal void Open()
	{
		m_state = State.Opening;
		m_openTime = Time.realtimeSinceStartup;
		gameObject.SetActive(true);
		OnOpening();
		if (Opening != null)
			Opening(this);
		transitions.AutoShowAll();
	}

	internal void Close()
	{
		m_state = State.Closing;
		OnClosing();
		if (Closing != null)
			Closing(this);
		transitions.HideAll();
	}

	/// <summary> Advances opening and closing; runs OnUpdate when isTop. </summary>
	internal void UpdateState(bool isTop)
	{
		if (m_state == State.Opening && !AreTransitionsAnimating())
		{
			m_state = State.Opened;
			OnOpened();
			if (Opened != null)
				Opened(this);
		}
		if (isTop && IsInStack)
		{
			OnUpdate();
		}
	}

	/// <summary> Runs the closing update; true once the screen has closed. </summary>
	internal bool UpdateClosing()
	{
		if (m_state != State.Closing)
			return true;
		if (AreTransitionsAnimating())
		{
			OnClosingUpdate();
			return false;
		}
		m_state = State.Closed;
		OnClosed();
		if (Closed != null)
			Closed(this);
		if (m_state == State.Closed)
			gameObject.SetActive(false);
		return true;
	}

	private bool AreTransitionsAnimating()
	{
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i] && transitions[i].IsTransitioning)
				return true;
		}
		return false;
	}
}
