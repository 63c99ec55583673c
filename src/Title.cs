using UnityEngine;

/// <summary>
/// The Title object that appears after the initial load of the game, and during the initial story/introduction of the level. Can be activated/deactivated,
/// and also contains the introduction pod, when active.
/// </summary>
public class Title : Singleton<Title>
{
	public Transform pivot;	// The game object's pivot that will be scaled up/down.
	public Transform flipNode;
	public GameObject normalModel;	// The title's model, for normal fire distance's Title.
	public GameObject coveredModel;	// The title's model, for rocket distance's Title.
	public GameObject revealEffects;	// The title's effects, for rocket distance's Title.

	public GameObject demoLabelPrefab;
	public GameObject missionTryLabelPrefab;
	
	private MissionTryCountLabel missionTryCountLabel;
	private bool m_isShowing;
	private float m_lastRevealTime;
	private float m_revealTimer;
	private Vector3 m_initialPivotPos;
	private bool m_wasFlipped;

	public float showDuration = 0.5f; // The animation duration for the Title entering.
	public GoEaseType showEaseType = GoEaseType.BackOut; // The GoEaseType used for the Title entering.

	public float hideDuration = 0.5f; // The animation duration for the Title exit.
	public GoEaseType hideEaseType = GoEaseType.BackOut; // The GoEaseType used for the Title exit.
	public float revealDelay = 2; // The delay between the title showing and it revealing.
	public float minTimeBetweenReveals = 20; // Minimum amount of time that must elapse between reveals.

	public static void Show(bool snap)
	{
		if(Instance)
			Instance.DoShow(snap);
	}

	public static void Hide()
	{
		if(Instance)
			Instance.DoHide();
	}

	private bool ShowTryLabel()
	{
		// Shown only when this mission has at least one recorded try.
		return SaveGameManager.GetTryMapCount(Singleton<MissionManager>.Instance.CurrentMainMission.name) > 0;
	}
	
	public void CheckTryLabelStatus()
	{
		if (ShowTryLabel())
		{
			if (!missionTryCountLabel)
			{
				// The label is created once, under flipNode so it mirrors with the title.
				missionTryCountLabel = TransformUtils.Instantiate(missionTryLabelPrefab, flipNode).GetComponent<MissionTryCountLabel>();
			}
			missionTryCountLabel.UpdateLabel();
		}
		else if (missionTryCountLabel)
		{
			missionTryCountLabel.HideLabel();
		}
	}
	
	private void DoShow(bool snap)
	{
		CheckTryLabelStatus();

		if(!m_isShowing)
		{
			m_isShowing = true;

			// Cancels a pending HideCover so an old reveal can't swap models on this show.
			this.CancelInvoke();
			Go.killAllTweensWithTarget(pivot);

			// Rescale to 1.
			if(snap)
			{
				pivot.localScale = Vector3.one;
			}
			else
			{
				Go.to(pivot, showDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(showEaseType));
			}

			// Reposition pivot.
			pivot.position = m_initialPivotPos + Location.Instance.environmentSettings.titlePivotOffset;

			// If dist is over rocket's, aquire covered model.
			if(coveredModel)
			{
				revealEffects.SetActive(false);
				// Uses unscaled real time, so the reveal cooldown keeps counting while the game is
				// paused.
				if(Time.realtimeSinceStartup - m_lastRevealTime > minTimeBetweenReveals)
				{
					coveredModel.SetActive(true);
					normalModel.SetActive(false);
					m_revealTimer = revealDelay;
				}
				else
				{
					coveredModel.SetActive(false);
					normalModel.SetActive(true);
					m_revealTimer = 0.0f;
				}
			}
		}
	}

	private void DoHide()
	{
		if(m_isShowing)
		{
			m_isShowing = false;
			Go.killAllTweensWithTarget(pivot);
			Go.to(pivot, hideDuration, new GoTweenConfig().scale(0).setEaseType(hideEaseType));
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_initialPivotPos = pivot.position;

		// If the covered model is set, reset the models.
		if(coveredModel)
		{
			// float.MinValue makes the first show always count as past the cooldown.
			m_lastRevealTime = float.MinValue;
			coveredModel.SetActive(true);
			normalModel.SetActive(false);
			revealEffects.SetActive(false);
		}
	}

	private void LateUpdate()
	{
		// Without a hub anchor, a running or stopped mission hides the title every frame.
		if(!GUIWorldHubAnchor.Instance && Mission.Instance.IsRunningOrStopped)
		{
			DoHide();
		}
		else if(m_isShowing)
		{
			if(m_revealTimer > 0.0f)
			{
				m_revealTimer -= Time.deltaTime;
				if(m_revealTimer <= 0.0f)
				{
					revealEffects.SetActive(true);
					// Effects start first; the cover swap comes 0.1 s later.
					this.Invoke("HideCover", 0.1f);
					m_lastRevealTime = Time.realtimeSinceStartup;
				}
			}

			bool flip = MainCamera.Instance.FlipHorizontal;
			// Scale is only written when the flip state changes.
			if(flip != m_wasFlipped)
			{
				flipNode.localScale = flip ? new Vector3(-1, 1, 1) : Vector3.one;
				m_wasFlipped = flip;
			}
		}
	}

	private void HideCover()
	{
		coveredModel.SetActive(false);
		normalModel.SetActive(true);
	}
}
