/*
 * The labels of the world hub placed over its anchors in the world: they show while the hub
 * screen is open. KeepLabelsVisible keeps them shown for a while longer (the hub calls it each
 * frame while it is on top or moving in).
 */
using UnityEngine;

public class GUIWorldHub : Singleton<GUIWorldHub>
{
	public GUITransition[] labelTransitions = new GUITransition[0];
	/// <summary> Seconds the labels stay after the last KeepLabelsVisible. </summary>
	public float keepVisibleDuration = 0.25f;

	private float m_visibleTimer;

	public void KeepLabelsVisible()
	{
		m_visibleTimer = keepVisibleDuration;
		if (!labelTransitions.AreAnyShowing())
			labelTransitions.ShowAll();
	}

	private void Update()
	{
		if (m_visibleTimer > 0.0f)
		{
			m_visibleTimer -= Time.unscaledDeltaTime;
			if (m_visibleTimer <= 0.0f)
				labelTransitions.HideAll();
		}
	}
}
