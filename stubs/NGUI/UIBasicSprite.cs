/*
 * Stand-in for NGUI's UIBasicSprite (the UI library is not in the repository): the base of sprite
 * and texture widgets, with how much of the image is filled and whether it is mirrored.
 */
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
	}

	public Flip flip;

	[SerializeField]
	private float m_fillAmount = 1f;

	/// <summary>
	/// Filled fraction, 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}
