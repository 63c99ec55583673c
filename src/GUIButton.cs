/*
 * A button that receives NGUI's OnPress, OnClick and OnSelect messages. A click changes the
 * selection as toggleMode says and then raises Clicked; clicks are ignored while the screen stack
 * is blocked by a transition. Disabled only changes the look: the owner decides what a click on a
 * disabled button does. The theme, if any, is applied on every change of state, selection, focus
 * or disabled flag. Directional navigation asks CustomNavigate first, then moves the selection to
 * the neighbour named in navigation.
 */
using System;
using UnityEngine;

public class GUIButton : MonoBehaviour
{
	public enum State
	{
		Normal,
		Pressed,
		Selected
	}

	/// <summary> What a click does to the selection. </summary>
	public enum ToggleMode
	{
		/// <summary> Nothing. </summary>
		None,
		/// <summary> Selects or deselects. </summary>
		Toggle,
		/// <summary> Selects; a click does not deselect. </summary>
		StickyToggle,
		/// <summary> Selects or deselects, as Toggle. </summary>
		Deselectable,
		/// <summary> Selects; only the owner deselects. </summary>
		ReadOnly
	}

	[Serializable]
	public class Navigation
	{
		public GameObject up;
		public GameObject down;
		public GameObject left;
		public GameObject right;
	}

	public delegate bool CustomNavigateDelegate(GUIButton button, GUINavigationDir dir, bool isRepeat);
	public delegate void FocusedDelegate(GUIButton button, bool isFocused);

	public UISprite sprite;
	public Transform content;
	public UILabel[] contentLabels = new UILabel[0];
	public UIWidget[] contentTintWidgets = new UIWidget[0];
	public ToggleMode toggleMode = ToggleMode.None;
	public Navigation navigation = new Navigation();
	[SerializeField]
	private GUIButtonTheme m_theme;

	public Action<GUIButton> Clicked;
	public FocusedDelegate Focused;
	public CustomNavigateDelegate CustomNavigate;

	private bool m_isPressed;
	private bool m_isSelected;
	private bool m_isDisabled;
	private bool m_isFocused;
	private Vector3 m_initialLocalScale = Vector3.one;

	public Vector3 InitialLocalScale { get { return m_initialLocalScale; } }

	public State CurrentState
	{
		get { return m_isPressed ? State.Pressed : (m_isSelected ? State.Selected : State.Normal); }
		set
		{
			m_isPressed = value == State.Pressed;
			m_isSelected = value == State.Selected;
			ApplyTheme();
		}
	}

	public GUIButtonTheme Theme
	{
		get { return m_theme; }
		set { m_theme = value; ApplyTheme(); }
	}

	public bool IsSelected
	{
		get { return m_isSelected; }
		set { m_isSelected = value; ApplyTheme(); }
	}

	public bool IsDisabled
	{
		get { return m_isDisabled; }
		set { m_isDisabled = value; ApplyTheme(); }
	}

	public bool IsFocused
	{
		get { return m_isFocused; }
		set
		{
			if (m_isFocused == value)
				return;
			m_isFocused = value;
			ApplyTheme();
			if (Focused != null)
				Focused(this, value);
		}
	}

	/// <summary>
	/// Moves the selection from this button; true when it moved or CustomNavigate handled it.
	/// </summary>
	public bool Navigate(GUINavigationDir dir, bool isRepeat)
	{
		if (CustomNavigate != null && CustomNavigate(this, dir, isRepeat))
			return true;

		GameObject target = null;
		switch (dir)
		{
		case GUINavigationDir.Up: target = navigation.up; break;
		case GUINavigationDir.Down: target = navigation.down; break;
		case GUINavigationDir.Left: target = navigation.left; break;
		case GUINavigationDir.Right: target = navigation.right; break;
		}
		if (target && target.activeInHierarchy)
		{
			UICamera.selectedObject = target;
			return true;
		}
		return false;
	}

	private void ApplyTheme()
	{
		if (m_theme)
			m_theme.ApplyToButton(this, CurrentState, m_isDisabled, m_isFocused);
	}

	//--------------------------------------------------------------------------------------------------
	// NGUI messages

	private void OnPress(bool isPressed)
	{
		m_isPressed = isPressed && !GUIScreenManager.IsBlocked;
		ApplyTheme();
	}

	private void OnClick()
	{
		if (GUIScreenManager.IsBlocked)
			return;

		switch (toggleMode)
		{
		case ToggleMode.Toggle:
		case ToggleMode.Deselectable:
			m_isSelected = !m_isSelected;
			break;
		case ToggleMode.StickyToggle:
		case ToggleMode.ReadOnly:
			m_isSelected = true;
			break;
		}
		ApplyTheme();

		if (Clicked != null)
			Clicked(this);
	}

	/// <summary> Selection is focus only when a controller drives the UI; a touch only presses. </summary>
	private void OnSelect(bool selected)
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			IsFocused = selected;
	}

	//--------------------------------------------------------------------------------------------------
	// Unity

	private void Awake()
	{
		m_initialLocalScale = (content ? content : transform).localScale;
	}

	private void OnEnable()
	{
		ApplyTheme();
	}
}
