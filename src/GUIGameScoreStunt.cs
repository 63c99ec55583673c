/*
 * One stunt pop-up of the score piece: the stunt's name, points and combo. AnimateAddPoints holds
 * it for a while (shorter when ShortAndSweet, with others waiting), then hands the points back
 * through the callback and reports it finished; AnimateMoveUp slides it one slot up.
 */
using System;
using UnityEngine;

public class GUIGameScoreStunt : MonoBehaviour
{
	public delegate void PointsAddedCallbackDelgate(int points, int combo);

	public UILabel nameLabel;
	public UILabel pointsLabel;
	/// <summary> Shown for stunts done while ignited. </summary>
	public GameObject ignitedObject;
	public float holdDuration = 1.0f;
	public float shortHoldDuration = 0.3f;
	public float moveUpDuration = 0.2f;

	public Action<GUIGameScoreStunt> FinishedAnimating;

	public bool ShortAndSweet { get; set; }

	private int m_points;
	private int m_combo;
	private PointsAddedCallbackDelgate m_pointsAdded;
	private bool m_isAnimating;
	private float m_timer;

	public void Setup(int points, int combo, string stuntName, bool ignited, PointsAddedCallbackDelgate pointsAdded)
	{
		m_points = points;
		m_combo = combo;
		m_pointsAdded = pointsAdded;
		m_isAnimating = false;
		ShortAndSweet = false;

		nameLabel.text = stuntName;
		pointsLabel.text = combo > 1 ? points + " x" + combo : points.ToString();
		if (ignitedObject)
			ignitedObject.SetActive(ignited);
	}

	public void AnimateAddPoints()
	{
		m_isAnimating = true;
		m_timer = 0.0f;
	}

	public void AnimateMoveUp(float spacing)
	{
		Go.to(transform, moveUpDuration, new GoTweenConfig().localPosition(new Vector3(0.0f, spacing, 0.0f), true));
	}

	private void Update()
	{
		if (!m_isAnimating)
			return;

		m_timer += Time.deltaTime;
		if (m_timer >= (ShortAndSweet ? shortHoldDuration : holdDuration))
		{
			m_isAnimating = false;
			if (m_pointsAdded != null)
				m_pointsAdded(m_points, m_combo);
			if (FinishedAnimating != null)
				FinishedAnimating(this);
		}
	}

	private void OnDisable()
	{
		m_isAnimating = false;
	}
}
