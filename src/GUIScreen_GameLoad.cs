/*
 * Loading screen shown at mission start. It offers the starting boosters and eases the camera
 * toward the mission start. Once the screen has finished transitioning and a Location exists, it
 * waits a few frames, fades in and invokes GameLoaded. The camera works in two stages: before
 * loading it aims at the start position plus the initial offset. After loading it eases back
 * toward the start over the mount's spawn delay, timed from the moment loading was noticed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUIScreen_GameLoad : GUIScreen
{
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.BackOut;
	public float cameraEaseDuration = 0.5f;
	public GoEaseType threatCameraEaseType = GoEaseType.Linear;

	public GUITransition boosterListTransition;
	public GUIElementList boosterList;

	public System.Action GameLoaded;

	/// <summary>
	/// Only one booster may be chosen per load; later clicks are ignored.
	/// </summary>
	private bool m_hasSelectedBooster;
	private bool m_hasLoaded;

	private float m_lastCameraElapsedTime;
	/// <summary>
	/// Camera elapsed time captured when loading was detected; the post-load ease is timed from it.
	/// </summary>
	private float m_loadedCameraElapsedTime;

	/// <summary>
	/// Frames to wait after load before fading in.
	/// </summary>
	private int loadFrameWaitCount = 5;

	public override bool AllowFlipCommentatorHorizontal
	{
		get
		{
			return true;
		}
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		m_lastCameraElapsedTime = elapsedTime;

		Vector3 startPos = Mission.Instance.StartPos;
		Vector3 endPos = startPos + (Vector3)Mission.Instance.initialCameraOffset;

		// Before loading, and always in multiplayer, the camera holds at the offset position.
		if (!m_hasLoaded || Mission.Instance.IsMultiplayer)
		{
			startPos = endPos;
		}
		else
		{
			StartingMount mount = Mission.Instance.GetCurrentStartingMount();
			// Eases from the offset position to StartPos over playerSpawnDelay seconds, measured
			// from the load moment.
			startPos = MathUtils.Ease(endPos, startPos, threatCameraEaseType, elapsedTime - m_loadedCameraElapsedTime, mount.playerSpawnDelay);
		}

		currentTarget.Copy(initialTarget);
		currentTarget.EaseToSettings(this.cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
		// Blends from the initial camera position to the computed target over cameraEaseDuration.
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, startPos, cameraEaseType, elapsedTime, cameraEaseDuration);

		return true;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_hasLoaded = false;

		// Create a list of boosters from the mission
		boosterList.ClearElements();

		if (Mission.Instance.startingBoosters.Count > 0)
		{
			foreach (Item_Booster booster in Mission.Instance.startingBoosters)
			{
				if (booster.CanUse && booster.CurrentCount > 0)
				{
					// Boosters named Item_Booster_CoinMagnet are left out of the list regardless
					// of count.
					if (booster.name.Equals("Item_Booster_CoinMagnet", StringComparison.CurrentCultureIgnoreCase))
						continue;
					GUIElement_GameBooster element = boosterList.AddElement<GUIElement_GameBooster>();
					element.BoosterItem = booster;
					element.button.Clicked = OnBoosterButtonClicked;
				}
			}
		}

		// The list transition only shows when at least one usable booster was added.
		if (boosterList.ElementCount > 0)
		{
			m_hasSelectedBooster = false;

			boosterList.UpdateElementPositions();
			boosterListTransition.Show();
		}

		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Stops the load callback by the same name it was started with, so closing early skips the
		// fade and GameLoaded.
		StopCoroutine("RunGameLoadedCallback");
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Runs once per opening: m_hasLoaded, reset in OnOpening, blocks repeats.
		if (!IsTransitioning && Location.Instance && !m_hasLoaded)
		{
			StartCoroutine("RunGameLoadedCallback");
			
			m_hasLoaded = true;

			m_loadedCameraElapsedTime = m_lastCameraElapsedTime;
		}
	}

	System.Collections.IEnumerator RunGameLoadedCallback()
	{
		// Delay a few frames to let stuff render.
		for (int i = 0; i < loadFrameWaitCount; ++i)
			yield return null;

		Singleton<ScreenTransitionManager>.Instance.FadeIn();

		// GameLoaded must be assigned before loading completes.
		GameLoaded.Invoke();
	}

	private void OnBoosterButtonClicked(GUIButton button)
	{
		if (!m_hasSelectedBooster)
		{
			// Matches the clicked button back to its booster element.
			GUIElement_GameBooster booster = boosterList.FindElement<GUIElement_GameBooster>(delegate(GUIElement_GameBooster e)
			{
				return e.button == button;
			});

			Mission.Instance.SelectStartingBooster(booster.BoosterItem);
			boosterListTransition.Hide();
			m_hasSelectedBooster = true;
			Yodo1SDKManager.EventWithJson("USE_ITEM_BEGIN", booster.BoosterItem.DisplayName);
			GUIPiece.Get<GUIPiece_GameProp>().UseTarget(booster.BoosterItem);
		}
	}

	/// <summary>
	/// When true, grants and saves one booster and selects every matching starting booster. It also
	/// hides the list and marks a selection so booster buttons stop working.
	/// </summary>
	public void SetVideoBufferBooster(bool hasBuffer)
	{
		if (hasBuffer)
		{
			SaveGameManager.AddRewardItem("Item_Booster_SuperBlueBoost", 1, string.Empty);
			SaveGameManager.Save();
			foreach (Item_Booster booster in Mission.Instance.startingBoosters)
			{
				if (booster.name.Equals("Item_Booster_SuperBlueBoost", StringComparison.CurrentCultureIgnoreCase))
					Mission.Instance.SelectStartingBooster(booster);
			}
			boosterListTransition.Hide();
			m_hasSelectedBooster = true;
		}
	}
}
