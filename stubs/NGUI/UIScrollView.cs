/*
 * Stand-in for NGUI's UIScrollView (the UI library is not in the repository): moves the content of
 * its panel under the panel's clip region. The content is the widgets below the scroll view; it
 * moves with the scroll view's transform while the panel's clip offset moves back, so the clip
 * stays put on screen. There is no dragging here, so the momentum only holds what is set on it.
 */
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragFinished;

	public bool shouldMoveHorizontally
	{
		get { return movement != Movement.Vertical && ClipSize().x > 0f && Bounds().size.x > ClipSize().x; }
	}

	public bool shouldMoveVertically
	{
		get { return movement != Movement.Horizontal && ClipSize().y > 0f && Bounds().size.y > ClipSize().y; }
	}

	/// <summary>
	/// The content is measured whenever it is read, so there is nothing cached to drop.
	/// </summary>
	public void InvalidateBounds()
	{
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(relative.x, relative.y);
		}
	}

	/// <summary>
	/// Moves the content back so that it covers the clip region along the axes it may move on; content
	/// smaller than the region keeps to its left and top edges. Returns whether it moved.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector2 clipMin, clipMax;
		if (!Clip(out clipMin, out clipMax))
		{
			return false;
		}
		Bounds b = Bounds();
		Vector3 offset = Vector3.zero;
		if (movement != Movement.Vertical)
		{
			offset.x = b.size.x <= clipMax.x - clipMin.x ? clipMin.x - b.min.x
				: b.min.x > clipMin.x ? clipMin.x - b.min.x : b.max.x < clipMax.x ? clipMax.x - b.max.x : 0f;
		}
		if (movement != Movement.Horizontal)
		{
			offset.y = b.size.y <= clipMax.y - clipMin.y ? clipMax.y - b.max.y
				: b.max.y < clipMax.y ? clipMax.y - b.max.y : b.min.y > clipMin.y ? clipMin.y - b.min.y : 0f;
		}
		if (offset.sqrMagnitude < 0.0001f)
		{
			return false;
		}
		MoveRelative(offset);
		return true;
	}

	/// <summary>
	/// Scrolls to a fraction of the way through the content on each axis it overflows: 0 shows the
	/// left or top end, 1 the right or bottom end.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector2 clipMin, clipMax;
		if (!Clip(out clipMin, out clipMax))
		{
			return;
		}
		Bounds b = Bounds();
		Vector3 offset = Vector3.zero;
		if (shouldMoveHorizontally)
		{
			float left = Mathf.Lerp(b.min.x, b.max.x - (clipMax.x - clipMin.x), x);
			offset.x = clipMin.x - left;
		}
		if (shouldMoveVertically)
		{
			float top = Mathf.Lerp(b.max.y, b.min.y + (clipMax.y - clipMin.y), y);
			offset.y = clipMax.y - top;
		}
		MoveRelative(offset);
	}

	/// <summary>
	/// Back to the left and top of the content.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	private Bounds Bounds()
	{
		return NGUIMath.CalculateRelativeWidgetBounds(transform, false);
	}

	private Vector2 ClipSize()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? new Vector2(panel.baseClipRegion.z, panel.baseClipRegion.w) : Vector2.zero;
	}

	/// <summary>
	/// The clip region's corners in local units; false when the panel clips nothing.
	/// </summary>
	private bool Clip(out Vector2 min, out Vector2 max)
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector2 size = ClipSize();
		Vector2 centre = panel != null ? new Vector2(panel.baseClipRegion.x, panel.baseClipRegion.y) + panel.clipOffset : Vector2.zero;
		min = centre - size * 0.5f;
		max = centre + size * 0.5f;
		return size.x > 0f && size.y > 0f;
	}
}
