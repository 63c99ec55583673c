/*
 * Helpers for NGUI screens. Size queries scale the UI camera's pixel size by UIRoot's adjustment
 * so they are in UI units, and ClampToScreen builds on them with the UI origin at the screen
 * centre. World-to-UI conversion goes from the world camera's viewport to a UI camera world point,
 * then into the target transform's local space. Instantiate parents a prefab under a widget,
 * resets its scale and attaches a SetUIRenderQueue to order its drawing against that widget. Term
 * lookups go through I2 Localization with fallbacks, so a missing term shows its key instead of
 * failing.
 */
using UnityEngine;


public static class GUIUtils
{
	/// <summary>
	/// Used when Screen.dpi reports 0, which Unity does when it cannot determine the device DPI.
	/// </summary>
	private const float DefaultScreenDPI = 100f;


#region Screen Size Values
	/// <summary>
	/// Camera pixels times NGUI's pixel size adjustment, truncated to int; for example, 1080 pixels
	/// with an adjustment of 1.5 gives 1620.
	/// </summary>
	public static int UIWidth
	{
		get
		{
			return (int)(UICamera.mainCamera.pixelWidth * UIRoot.GetPixelSizeAdjustment(GUIScreenManager.Instance.gameObject));
		}
	}

	public static int UIHeight
	{
		get
		{
			return (int)(UICamera.mainCamera.pixelHeight * UIRoot.GetPixelSizeAdjustment(GUIScreenManager.Instance.gameObject));
		}
	}

	public static Vector2 UISize
	{
		get
		{
			Camera cam = UICamera.mainCamera;
			float sizeAdjust = UIRoot.GetPixelSizeAdjustment(GUIScreenManager.Instance.gameObject);

			return new Vector2(cam.pixelWidth * sizeAdjust, cam.pixelHeight * sizeAdjust);
		}
	}

	public static float ScreenDPI
	{
		get
		{
			return Screen.dpi == 0f ? DefaultScreenDPI : Screen.dpi;
		}
	}
#endregion

	/// <summary>
	/// Keeps a UI-space position inside the screen rectangle centred on the origin, shrunk by
	/// padding on every side, while z passes through. Integer halving drops the odd pixel, so width
	/// 1081 with padding 20 clamps x to -520..520.
	/// </summary>
	public static Vector3 ClampToScreen(Vector3 uiPosition, float padding = 0f)
	{
		int uiWidth = UIWidth;
		int uiHeight = UIHeight;

		Vector3 newPosition;
		newPosition.x = Mathf.Clamp(uiPosition.x, -uiWidth/2 + padding, uiWidth/2 - padding);
		newPosition.y = Mathf.Clamp(uiPosition.y, -uiHeight/2 + padding, uiHeight/2 - padding);
		newPosition.z = uiPosition.z;

		return newPosition;
	}

	public static bool IsOnScreen(Transform transform)
	{
		// Viewport coordinates run from 0 to 1 across the UI camera's view, so both axes are
		// tested against that range.
		Vector3 screenPos = UICamera.mainCamera.WorldToViewportPoint(transform.position);
		return screenPos.x >= 0 && screenPos.x <= 1 && screenPos.y >= 0 && screenPos.y < 1;
	}

	public static float CalculateHeight(Transform trans)
	{
		return NGUIMath.CalculateRelativeWidgetBounds(trans, true).size.y;
	}

	/// <summary>
	/// Calculate a local position from the main camera world position to a sub transform local position.
	/// </summary>
	/// <param name="objectWorldPosition">Object world position.</param>
	/// <param name="transform">Transform.</param>
	public static Vector3 WorldToLocalPosition(Vector3 objectWorldPosition, Transform transform)
	{
		return WorldToLocalPosition(MainCamera.Instance.GetComponent<Camera>(), objectWorldPosition, transform);
	}

	/// <summary>
	/// Calculate a local position from world camera to UI transform local position.
	/// </summary>
	/// <param name="worldCamera">World camera.</param>
	/// <param name="objectWorldPosition">Object world position.</param>
	/// <param name="transform">Transform.</param>
	public static Vector3 WorldToLocalPosition(Camera worldCamera, Vector3 objectWorldPosition, Transform transform)
	{
		// Get viewport coord from world camera.
		Vector3 viewportPosition = worldCamera.WorldToViewportPoint(objectWorldPosition);
		// ViewportToWorldPoint reads z as distance from the camera, so the negated camera z puts
		// the result on the z = 0 plane when the UI camera looks along +z.
		viewportPosition.z = -UICamera.mainCamera.transform.position.z;
		
		// Map viewport coord from UICamera.  Also get to world coords.
		Vector3 worldPosition = UICamera.mainCamera.ViewportToWorldPoint(viewportPosition);
		
		// Get local coords.
		Vector3 localPos = transform.InverseTransformPoint(worldPosition);
		localPos.z = 0;
		
		return localPos;
	}

	/// <summary>
	/// Instantiates a prefab and adds it to the supplied parent. Prefab scale will always be set to 1.
	/// Render queue will be updated to match widget.
	/// </summary>
	public static T Instantiate<T>(T prefab, UIWidget parent, bool isInFront = true, bool pooled = true) where T : Component
	{
		// Scale is forced to one after parenting. The null check skips setup when nothing was
		// returned.
		T component = TransformUtils.Instantiate<T>(prefab, parent.transform, true, pooled);
		if (component)
		{
			component.transform.localScale = Vector3.one;
			SetRenderQueue(component.gameObject, parent, isInFront);
		}
		return component;
	}

	/// <summary>
	/// Instantiates a prefab and adds it to the supplied parent. Prefab scale will always be set to 1.
	/// Render queue will be updated to match widget.
	/// </summary>
	public static GameObject Instantiate(GameObject prefab, UIWidget parent, bool isInFront = true, bool pooled = true)
	{
		GameObject obj = TransformUtils.Instantiate(prefab, parent.transform, true, pooled);
		if (obj)
		{
			obj.transform.localScale = Vector3.one;
			SetRenderQueue(obj, parent, isInFront);
		}
		return obj;
	}

	private static void SetRenderQueue(GameObject obj, UIWidget parent, bool isInFront)
	{
		// The component is added only when the parent exists and the object has none, so a prefab
		// that carries its own keeps its settings.
		if (parent && obj.GetComponent<SetUIRenderQueue>() == null)
		{
			SetUIRenderQueue setUIRenderQueue = obj.gameObject.AddComponent<SetUIRenderQueue>();
			setUIRenderQueue.m_target = parent;
			setUIRenderQueue.m_type = (isInFront) ? SetUIRenderQueue.RenderType.FRONT : SetUIRenderQueue.RenderType.BACK;
		}
	}


	public static void SetTerm(this UILabel label, string term)
	{
		label.text = GetTermTranslation(term);
	}

	public static void SetTerm(this UILabel label, string term, params object[] args)
	{
		label.text = GetTermTranslation(term, args);
	}

	/// <summary>
	/// Gets a localised term. If it is not found the term itself is returned.
	/// </summary>
	public static string GetTermTranslation(string term)
	{
		string label;
		// Three keys are tried in turn, and the first hit wins: the term as given, then with every
		// "_AND" removed, then with every "_WP" removed. A key that exists with empty text returns
		// "#Empty: " plus the original term, so the gap stays visible. For example, if "X_AND" is
		// missing but "X" is found, X's text is returned.
		if (I2.Loc.LocalizationManager.TryGetTermTranslation(term, out label, false))
		{
			if (string.IsNullOrEmpty(label))
			{
				return "#Empty: " + term;
			}
			return label;
		}

		if (I2.Loc.LocalizationManager.TryGetTermTranslation(term.Replace("_AND", string.Empty), out label, false))
		{
			if (string.IsNullOrEmpty(label))
			{
				return "#Empty: " + term;
			}
			return label;
		}

		if (I2.Loc.LocalizationManager.TryGetTermTranslation(term.Replace("_WP", string.Empty), out label, false))
		{
			if (string.IsNullOrEmpty(label))
			{
				return "#Empty: " + term;
			}
			return label;
		}

		return term;
	}

	public static string GetTermTranslation(string term, params object[] args)
	{
		try
		{
			// Formatting runs on the translated text. If it throws, for example when the text
			// references {2} but only two args are given, the unformatted text comes back with "
			// [ERR]" appended.
			return string.Format(GetTermTranslation(term), args);
		}
		catch (System.Exception)
		{
			return GetTermTranslation(term) + " [ERR]";
		}
	}
}
