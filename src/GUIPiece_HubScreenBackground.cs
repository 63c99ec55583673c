/*
 * The backdrop behind the hub screens: one named background per screen kind ("map", "shop",
 * "gift", ...), the hub title bar, and an overlay over the current screen that can fade. While a
 * background fully covers the view the world camera stops drawing; EnableWorldRenderingAndHide
 * gives the view back to the world and hides the backdrop.
 */
using System;
using UnityEngine;

public class GUIPiece_HubScreenBackground : GUIPiece
{
	[Serializable]
	public class Background
	{
		public string name;
		public GUITransition transition;
	}

	public Background[] backgrounds = new Background[0];
	public UIWidget screenOverlay;

	private string m_currentName;

	public string CurrentBackgroundName { get { return m_currentName; } }

	/// <summary> Also counts the named backgrounds' own transitions. </summary>
	public new bool IsTransitioning
	{
		get
		{
			if (base.IsTransitioning)
				return true;
			foreach (Background background in backgrounds)
			{
				if (background.transition && background.transition.IsTransitioning)
					return true;
			}
			return false;
		}
	}

	public void ShowBackground(string backgroundName, bool snap)
	{
		m_currentName = backgroundName;
		Show();
		if (snap)
			transitions.SnapShowAll();
		foreach (Background background in backgrounds)
		{
			background.transition.SetVisible(background.name == backgroundName, snap);
		}
		GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();
	}

	public void SnapHide()
	{
		transitions.SnapHideAll();
		foreach (Background background in backgrounds)
		{
			background.transition.SnapHide();
		}
		Hide();
	}

	public void HideCurrentScreenOverlay(float duration)
	{
		FadeOverlay(0.0f, duration);
	}

	public void ShowCurrentScreenOverlay(float duration)
	{
		FadeOverlay(1.0f, duration);
	}

	public void EnableWorldRenderingAndHide()
	{
		SetWorldRendering(true);
		Hide();
	}

	private void FadeOverlay(float alpha, float duration)
	{
		Go.killAllTweensWithTarget(screenOverlay);
		if (duration <= 0.0f)
			screenOverlay.alpha = alpha;
		else
			Go.to(screenOverlay, duration, new GoTweenConfig().floatProp("alpha", alpha));
	}

	private void SetWorldRendering(bool enabled)
	{
		if (MainCamera.Instance)
		{
			Camera worldCamera = MainCamera.Instance.GetComponent<Camera>();
			if (worldCamera)
				worldCamera.enabled = enabled;
		}
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		foreach (Background background in backgrounds)
		{
			background.transition.Hide();
		}
		GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
		m_currentName = null;
		SetWorldRendering(true);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// The world is hidden behind a background that has finished showing.
		if (IsShown && !IsTransitioning && m_currentName != null)
			SetWorldRendering(false);
	}
}
