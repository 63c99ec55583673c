/*
 * Stand-in for NGUI's UITweener (the UI library is not in the repository): the base of the tween
 * components. While enabled it moves its factor from 0 to 1 over duration seconds (real time
 * unless ignoreTimeScale is off) and samples it; Once stops and disables at the end, Loop starts
 * over, PingPong turns back at each end.
 */
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	private float m_factor;
	private float m_direction = 1f;

	/// <summary>
	/// Gets or adds the tween on the object and starts it from the beginning.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween.style = Style.Once;
		tween.m_factor = 0f;
		tween.m_direction = 1f;
		tween.enabled = true;
		return tween;
	}

	public void ResetToBeginning()
	{
		m_factor = m_direction < 0f ? 1f : 0f;
		Sample(m_factor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		m_factor += duration > 0f ? m_direction * delta / duration : m_direction;

		if (style == Style.Loop && m_factor > 1f)
		{
			m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
		{
			m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
			m_direction = -m_direction;
		}
		else if (style == Style.Once && (m_factor >= 1f || m_factor <= 0f))
		{
			Sample(m_factor, true);
			enabled = false;
			return;
		}
		Sample(m_factor, false);
	}
}
