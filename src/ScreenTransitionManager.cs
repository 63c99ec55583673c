/*
 * The full-screen fade between scenes of play. FadeOut shows the named transition (the one whose
 * object bears that name, else the first) and calls back once the screen is covered; FadeIn hides
 * it again. IsRunning is true from either call until its transition has ended. Timing follows the
 * transitions, which run on unscaled time.
 */
using System;
using UnityEngine;

public class ScreenTransitionManager : Singleton<ScreenTransitionManager>
{
	public GUITransition[] transitions = new GUITransition[0];

	private GUITransition m_current;
	private Action m_fadedOut;
	private bool m_isRunning;

	public bool IsRunning { get { return m_isRunning; } }

	public void FadeOut(Action onFadedOut, string transitionName)
	{
		m_current = FindTransition(transitionName);
		m_fadedOut = onFadedOut;
		m_isRunning = true;
		if (m_current)
			m_current.Show();
	}

	public void FadeIn()
	{
		if (m_current && m_current.IsShowing)
		{
			m_isRunning = true;
			m_current.Hide();
		}
	}

	private GUITransition FindTransition(string transitionName)
	{
		foreach (GUITransition transition in transitions)
		{
			if (transition.name == transitionName)
				return transition;
		}
		return transitions.Length > 0 ? transitions[0] : null;
	}

	private void Update()
	{
		if (!m_isRunning || (m_current && m_current.IsTransitioning))
			return;

		m_isRunning = false;
		if (m_fadedOut != null)
		{
			// Cleared first: the callback may start the next fade.
			Action fadedOut = m_fadedOut;
			m_fadedOut = null;
			fadedOut();
		}
	}
}
