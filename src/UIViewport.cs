/*
 * Each frame after updates, projects two world reference points through a source camera and fits
 * this camera's normalized viewport rect and orthographic size to the screen area between them, so
 * whatever it renders is clipped there. Start caches the camera and falls back to Camera.main when
 * no source is set.
 */
using UnityEngine;

/// <summary>
/// Viewport-based camera is useful for creating scroll views that clip their contents as you move them around.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Source camera with viewport coordinates specified as screen size.
	/// </summary>
	public Camera sourceCamera;

	/// <summary>
	/// Top-left world reference coordinate.
	/// </summary>
	public Transform topLeft;

	/// <summary>
	/// Bottom-right world reference coordinate.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Target camera's size when the whole viewport area fits on screen.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	void Start()
	{
		mCam = GetComponent<Camera>();

		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// The origin takes topLeft's x and bottomRight's y because screen y grows upward; on a
			// 1000x500 screen with v0=(100,400) and v1=(300,100) the rect is (0.1, 0.2, 0.2, 0.6).
			Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
				(v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);

			// Size scales with the visible fraction of screen height, so fullSize 1 and height 0.6
			// give 0.6.
			float val = fullSize * rect.height;
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != val) mCam.orthographicSize = val;
		}
	}
}
