/*
 * Runs the trick-shot photo sequence as a state machine driven from Update with unscaled time.
 * Collecting an item of the configured category starts Offering, and starting a trick then moves
 * to WaitingForTrick with a random delay. Either timeout leads to Entering, which ramps the game
 * time scale down to zero before the photo screen opens. Taking or cancelling the photo leads to
 * Exiting, which ramps time back up. The pause, game-over and restart screens force everything
 * back to None, and TakePauseTrickShot jumps straight from None to Photographing.
 */
using System;
using UnityEngine;
public class TrickShotManager : MonoBehaviour
{
	public static TrickShotManager Instance;

	public string collectableCategory = "trickshot";
	public float offeringDuration = 1.5f;
	public float timeEffectDuration = 0.3f;
	
	public delegate void OnComboChangedDelegate(int combo);
	public OnComboChangedDelegate OnComboChanged;
	
	public static Action<int, bool> PhotoTaken;
	public static Action TrickShotTaken;
	
	public enum State
	{
		None = 0,
		Offering,
		WaitingForTrick,
		Entering,
		Photographing,
		Exiting
	}
	
	State m_state;
	float m_stateBeginTime;
	
	float m_waitForTrickDuration;
	
	bool m_isPauseTrickShot;
	bool m_hasPerformedTrick;
	
	public State CurrentState {
	    get {
	        return m_state;
	    }
	}
	
	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0; setting it makes the collectable manager refresh its spawn
	/// states.
	/// </summary>
	public bool DisableAutomaticPhotos {
		get {
			return PlayerPrefs.GetInt("disable_automatic_photos") == 1;
		}
		set {
			PlayerPrefs.SetInt("disable_automatic_photos", value ? 1 : 0);
            Singleton<CollectableManager>.Instance.RefreshCanSpawnStates();
		}
	}
	
	public bool IsTakingPauseTrickShot {
		get {
			return m_isPauseTrickShot;
		}
	}
	
	public void TakePauseTrickShot()
	{
		if (m_state == State.None) {
			m_isPauseTrickShot = true;
			SetState(State.Photographing);
		}
	}
	
	/// <summary>
	/// Uses realtimeSinceStartup, so state timers keep running while the time scale is at zero.
	/// </summary>
	float StateTime {
		get {
			return Time.realtimeSinceStartup - m_stateBeginTime;
		}
	}
	
	/// <summary>
	/// Gives the elapsed time while offering; in any other state it reports the full
	/// offeringDuration.
	/// </summary>
	public float OfferingTimer {
		get {
			return (m_state == State.Offering) ? StateTime : offeringDuration;
		}
	}
	
	void OnPlayerCollect(Player player, Collectable collectable)
	{
		// An empty category accepts any collectable, and collections outside None are ignored.
		if (string.IsNullOrEmpty(collectableCategory) || collectable.category == collectableCategory) {
			if (m_state == State.None) {
				m_isPauseTrickShot = false;
				m_hasPerformedTrick = false;
				
				SetState(State.Offering);
			}
		}
	}
	
	void OnTakeDamage(Player previousPlayer, Player player)
	{
	}

    void OnTrickStarted(Player player, Player.Trick trick)
    {
        if (m_state == State.Offering) {
			SetState(State.WaitingForTrick);
			// This runs after SetState has restarted the state clock, so StateTime is about zero
			// and the wait is just the rolled delay.
			m_waitForTrickDuration = StateTime + trick.trickShotDelay.GetRandomValue();
        }
    }
    
    void OnTrickFinished(Player player, Player.Trick trick, bool success)
    {
    }

    void OnPhotoTaken(int photoId)
    {
        SetState(State.Exiting);
        
        if (PhotoTaken != null) {
            PhotoTaken(photoId, !m_isPauseTrickShot);
        }
        
        // Fires only for automatic shots that went through WaitingForTrick, not for pause shots or
        // offering timeouts.
        if (!m_isPauseTrickShot && m_hasPerformedTrick && TrickShotTaken != null) {
            TrickShotTaken();
        }
    }

    void OnPhotoCancelled()
    {
        SetState(State.Exiting);
    }
    
    /// <summary>
    /// Restores the normal time scale first, since a shot may be cut off in the middle of a ramp.
    /// </summary>
    void OnPauseScreenOpening(GUIScreen screen)
    {
        TimeScaleManager.SetTimeScale("game_trickshot", 1f);
        SetState(State.None);
    }
	
	void Awake()
	{
        Instance = this;
    }
    
    void Start()
    {
		m_state = State.None;
		
        Collectable.OnPlayerCollect += OnPlayerCollect;
		Player.DamageTaken += OnTakeDamage;
        Player.TrickStarted += OnTrickStarted;
        Player.TrickFinished += OnTrickFinished;
        GUIScreen_GamePhoto.PhotoTaken += OnPhotoTaken;
        GUIScreen_GamePhoto.PhotoCancelled += OnPhotoCancelled;
        GUIScreen.Get<GUIScreen_GamePause>().Opening += OnPauseScreenOpening;
        GUIScreen.Get<GUIScreen_GameOver>().Opening += OnPauseScreenOpening;
        GUIScreen.Get<GUIScreen_GameRestart>().Opening += OnPauseScreenOpening;
    }
    
    void StartOfferingEffects()
    {
    }
    
    void StopOfferingEffects()
    {
    }
    
    void TakePhoto()
    {
        TimeScaleManager.SetTimeScale("game_trickshot", 0f);
        SetState(State.Entering);
    }
    
    /// <summary>
    /// Re-entering the current state is ignored. The old state's exit actions run first; leaving
    /// Photographing closes a still-open photo screen, or swaps in the dead screen when no live
    /// player remains. Then the new state's entry actions run and the state clock restarts.
    /// </summary>
    void SetState(State newState)
    {
        if (m_state == newState) {
            return;
        }
        
        switch (m_state) {
        case State.Offering:
            StopOfferingEffects();
            break;
        case State.Photographing:
            if (GUIScreen.Get<GUIScreen_GamePhoto>().IsOpen) {
				if (!Player.Instance || Player.Instance is Player_Dead) {
					GUIScreenManager.PopAndPushScreen(GUIScreen.Get<GUIScreen_GameDead>());
				} else {
					GUIScreenManager.PopScreen();
				}
            }
            break;
        }
        switch (newState) {
        case State.None:
			GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();
			MainCamera.Instance.EnableModelLookAt = false;
            break;
        case State.Offering:
            StartOfferingEffects();
            GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Show(string.Empty);
			MainCamera.Instance.EnableModelLookAt = true;
            break;
        case State.Entering:
            break;
        case State.Photographing:
            GUIScreen_GamePhoto photoScreen = GUIScreen.Get<GUIScreen_GamePhoto>();
            photoScreen.IsAutomaticPhoto = !IsTakingPauseTrickShot;
            // If the photo screen cannot be pushed, the shot is abandoned: time is restored, the
            // timer is hidden, and the state falls back to None.
            if (!GUIScreenManager.PushScreen(photoScreen)) {
                StopOfferingEffects();
                TimeScaleManager.SetTimeScale("game_trickshot", 1f);
				GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();
                
                newState = State.None;
            }
            break;
        }
        m_state = newState;
        m_stateBeginTime = Time.realtimeSinceStartup;
    }
    
    void Update()
    {
        switch (m_state) {
        case State.Offering:
            if (StateTime >= offeringDuration) {
                TakePhoto();
            }
            break;
		case State.WaitingForTrick:
			if (StateTime >= m_waitForTrickDuration) {
				m_hasPerformedTrick = true;
				TakePhoto();
			}
			break;
        case State.Entering:
            if (StateTime >= timeEffectDuration) {
                TimeScaleManager.SetTimeScale("game_trickshot", 0f);
                SetState(State.Photographing);
            } else {
                // Linear ramp: with a duration of 0.3 s, the scale is 0.5 at 0.15 s and reaches 0
                // at 0.3 s, when Photographing begins.
                float alpha = StateTime / timeEffectDuration;
                TimeScaleManager.SetTimeScale("game_trickshot", 1f - alpha);
            }
            break;
        case State.Photographing:
            break;
        case State.Exiting:
            // Pause shots never slowed time through Entering, so they return to None at once.
            if (m_isPauseTrickShot) {
                SetState(State.None);
            } else if (StateTime >= timeEffectDuration) {
                TimeScaleManager.SetTimeScale("game_trickshot", 1f);
                SetState(State.None);
            } else {
                // Mirrors the entering ramp, rising from 0 back to 1.
                float alpha = StateTime / timeEffectDuration;
                TimeScaleManager.SetTimeScale("game_trickshot", alpha);
            }
            break;
        }
    }
}
