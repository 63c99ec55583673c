/*
 * Stand-in for NGUI's UIPanel (the UI library is not in the repository): the container its widgets
 * are drawn in, with an alpha over all of them, a starting render queue and a clip region
 * (centre x, y and size z, w in local units, moved by clipOffset; zero size clips nothing).
 */
using UnityEngine;

public class UIPanel : UIRect
{
	public int startingRenderQueue = 3000;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	[SerializeField]
	private float m_alpha = 1f;

	public override float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Asks the panel to rebuild what it draws. Alphas and sizes are worked out when read here, so
	/// nothing is kept to rebuild.
	/// </summary>
	public void Invalidate(bool includeChildren)
	{
	}
}
