/*
 * Stand-in for NGUI's UIRoot (the UI library is not in the repository): the top of the UI, scaled
 * so that manualHeight UI units span the two world units of an orthographic camera of size 1.
 */
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// Screen height in UI units, whatever the pixel height.
	/// </summary>
	public int manualHeight = 720;

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return (float)manualHeight / Mathf.Max(Screen.height, 1); }
	}

	/// <summary>
	/// UI units per screen pixel for the root above this object; 1 when it has none.
	/// </summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = go != null ? go.GetComponentInParent<UIRoot>() : null;
		return root != null ? root.pixelSizeAdjustment : 1f;
	}

	private void Update()
	{
		transform.localScale = Vector3.one * (2f / manualHeight);
	}
}
