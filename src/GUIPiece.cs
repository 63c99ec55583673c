/*
 * Base of the GUI pieces: overlays and widgets shown and hidden on their own, beside the screen
 * stack. Show runs OnShowing and shows the piece's transitions (those with autoShow); the piece is
 * shown once they have ended. Hide runs OnHiding and hides them; OnHidden follows once they have
 * ended, and the piece's object goes inactive. OnUpdate runs each frame while the piece is showing.
 * Pieces register by type for Get<T>() (the screen manager registers the inactive ones),
 * and the back key reaches the showing pieces, latest shown first, before the top screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIPiece : MonoBehaviour
{
	private enum State
	{
		Hidden,
		Showing,
		Shown,
		Hiding
	}

	private static Dictionary<Type, GUIPiece> s_pieces = new Dictionary<Type, GUIPiece>();
	private static List<GUIPiece> s_showing = new List<GUIPiece>();

	/// <summary> Transitions shown by Show (those with autoShow) and hidden by Hide. </summary>
	public GUITransition[] transitions = new GUITransition[0];

	private State m_state = State.Hidden;
	private string m_showArgument = string.Empty;

	/// <summary>
	/// The registered piece of type T (or the first registered piece that is a T).
	/// </summary>
	public static T Get<T>() where T : GUIPiece
	{
		GUIPiece piece;
		if (s_pieces.TryGetValue(typeof(T), out piece) && piece)
		{
			return (T)piece;
		}
		foreach (GUIPiece p in s_pieces.Values)
		{
			if (p is T && p)
			{
				return (T)p;
			}
		}
		return null;
	}

	/// <summary> Showing or shown. </summary>
	public bool IsShowing { get { return m_state == State.Showing || m_state == State.Shown; } }
	public bool IsShown { get { return m_state == State.Shown; } }
	public bool IsTransitioning { get { return (m_state == State.Showing || m_state == State.Hiding) && AreTransitionsAnimating(); } }
	/// <summary> The argument of the last Show (the caller's name, for analytics). </summary>
	protected string ShowArgument { get { return m_showArgument; } }

	public void Show()
	{
		Show(string.Empty);
	}

	public void Show(string argument)
	{
		if (IsShowing)
			return;
		m_showArgument = argument;
		m_state = State.Showing;
		s_showing.Remove(this);
		s_showing.Add(this);
		gameObject.SetActive(true);
		OnShowing();
		transitions.AutoShowAll();
	}

	public void Hide()
	{
		if (!IsShowing)
			return;
		m_state = State.Hiding;
		s_showing.Remove(this);
		OnHiding();
		transitions.HideAll();
	}

	/// <summary> The back key while the piece is showing; true when the piece used it. </summary>
	public virtual bool OnBack() { return false; }

	protected virtual void OnShowing() {}
	protected virtual void OnHiding() {}
	protected virtual void OnHidden() {}
	protected virtual void OnUpdate() {}

	protected virtual void Awake()
	{
		Register(this);
	}

	/// <summary> A piece not shown by its first frame goes inactive until shown. </summary>
	protected virtual void Start()
	{
		if (!IsShowing)
			gameObject.SetActive(false);
	}

	internal static void Register(GUIPiece piece)
	{
		s_pieces[piece.GetType()] = piece;
	}

	/// <summary> Offers the back key to the showing pieces, latest shown first. </summary>
	internal static bool OnBackShowingPieces()
	{
		for (int i = s_showing.Count - 1; i >= 0; --i)
		{
			if (i < s_showing.Count && s_showing[i] && s_showing[i].OnBack())
				return true;
		}
		return false;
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

	private void Update()
	{
		if (m_state == State.Showing && !AreTransitionsAnimating())
		{
			m_state = State.Shown;
		}
		else if (m_state == State.Hiding && !AreTransitionsAnimating())
		{
			m_state = State.Hidden;
			OnHidden();
			if (m_state == State.Hidden)
				gameObject.SetActive(false);
		}

		if (IsShowing)
		{
			OnUpdate();
		}
	}
}
