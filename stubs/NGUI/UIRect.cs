/*
 * Stand-in for NGUI's UIRect (the UI library is not in the repository): the base of widgets and
 * panels, holding an alpha that multiplies down the hierarchy.
 */
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// <summary>
	/// Own alpha times the final alpha of the nearest rect above, so a faded panel fades its widgets.
	/// </summary>
	public float finalAlpha
	{
		get
		{
			UIRect parentRect = transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null;
			return parentRect != null ? alpha * parentRect.finalAlpha : alpha;
		}
	}
}
