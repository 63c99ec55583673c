/*
 * Stand-in for NGUI's NGUIMath (the UI library is not in the repository): the bounds of the widgets
 * at and below a transform, in that transform's local space.
 */
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// Encloses the corners of the enabled widgets at and below trans (inactive ones too if asked);
	/// empty bounds at the origin when there are none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		bool found = false;
		foreach (UIWidget widget in trans.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!widget.enabled && !considerInactive)
			{
				continue;
			}
			Vector4 d = widget.drawingDimensions;
			Vector3[] corners = { new Vector3(d.x, d.y), new Vector3(d.x, d.w), new Vector3(d.z, d.y), new Vector3(d.z, d.w) };
			foreach (Vector3 corner in corners)
			{
				Vector3 p = trans.InverseTransformPoint(widget.transform.TransformPoint(corner));
				if (!found)
				{
					bounds = new Bounds(p, Vector3.zero);
					found = true;
				}
				else
				{
					bounds.Encapsulate(p);
				}
			}
		}
		return bounds;
	}
}
