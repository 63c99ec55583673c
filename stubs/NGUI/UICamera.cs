/*
 * Stand-in for NGUI's UICamera (the UI library is not in the repository): sits on the camera that
 * draws the UI and delivers input to UI objects as NGUI messages. There is no touch screen or
 * raycast: the host names the object under the finger (HostClick, HostPress) and it receives
 * OnPress(true), OnPress(false) and OnClick by SendMessage, as NGUI sends them. A press also makes
 * the object the selected one, which receives OnSelect(true), and the one before OnSelect(false).
 */
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Touch,
		Controller,
	}

	/// <summary>
	/// How the player drives the UI; controller navigation moves the selection.
	/// </summary>
	public static ControlScheme currentScheme = ControlScheme.Touch;

	private static readonly List<UICamera> s_cameras = new List<UICamera>();
	private static GameObject s_selectedObject;
	private static GameObject s_pressedObject;

	/// <summary>
	/// The camera of the first enabled UICamera; Camera.main when there is none.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera uiCamera in s_cameras)
			{
				Camera camera = uiCamera != null ? uiCamera.cachedCamera : null;
				if (camera != null)
				{
					return camera;
				}
			}
			return Camera.main;
		}
	}

	/// <summary>
	/// The camera this UICamera sits on.
	/// </summary>
	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public static GameObject selectedObject
	{
		get { return s_selectedObject; }
		set
		{
			if (s_selectedObject == value)
			{
				return;
			}
			GameObject previous = s_selectedObject;
			s_selectedObject = value;
			if (previous != null)
			{
				previous.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			if (value != null)
			{
				value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Fingers down, a host press counting as one.
	/// </summary>
	public static int touchCount
	{
		get { return Mathf.Max(Input.touchCount, s_pressedObject != null ? 1 : 0); }
	}

	/// <summary>
	/// A tap on the object: press, release and click.
	/// </summary>
	public static void HostClick(GameObject go)
	{
		if (go != null && go.activeInHierarchy)
		{
			HostPress(go, true);
			HostPress(go, false);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A finger put down on the object, or lifted from it, without a click.
	/// </summary>
	public static void HostPress(GameObject go, bool pressed)
	{
		if (go == null || (pressed && !go.activeInHierarchy))
		{
			return;
		}
		s_pressedObject = pressed ? go : null;
		if (pressed)
		{
			selectedObject = go;
		}
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	private void OnEnable()
	{
		s_cameras.Add(this);
	}

	private void OnDisable()
	{
		s_cameras.Remove(this);
	}
}
