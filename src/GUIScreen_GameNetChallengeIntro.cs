/*
 * Multiplayer challenge intro. On opening it shows the challenge attention UI and player names,
 * hides the powerup piece and records the current time scale. Each update it eases the
 * "mp_challenge_intro" time scale and flashes the challenge once after flashChallengeDelay. The
 * flash speeds up as more mission time has elapsed. On closing it plays a random begin sound,
 * resets the time scale to 1 and restores the hidden pieces.
 */
using UnityEngine;

public class GUIScreen_GameNetChallengeIntro : GUIScreen
{
	public float timeTransitionDuration = 0.5f;

	public float flashChallengeDelay = 0.2f;
	public float flashSpeedScaleMax = 1.6f;

	public Sound[] beginSounds;

	private float m_initialTimeScale;
	private bool m_hasFlashedChallenge;

	/// <summary>
	/// Delay before the flash plus the flash audio length at the current speed scale.
	/// </summary>
	public float TotalShowDuration
	{
		get
		{
			return flashChallengeDelay + GUIPiece.Get<GUIPiece_GameNetChallenge>().CalculateFlashAudioDuration(FlashSpeedScale);
		}
	}

	private float FlashSpeedScale
	{
		get
		{
			if (Mission.Instance is Mission_MultiplayerChallengeAttack)
			{
				// Example: gameDuration 120 and 60 s elapsed gives a ratio of 0.5, so with a max
				// of 1.6 the scale is 1.3.
				float timeRatio = Singleton<NetClient>.Instance.ClientBlackboard.GetElapsedMissionTime() / (Mission.Instance as Mission_MultiplayerChallengeAttack).gameDuration;
				return Mathf.Lerp(1.0f, flashSpeedScaleMax, Mathf.Clamp01(timeRatio));
			}
			
			return 1.0f;
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();
		GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

		m_hasFlashedChallenge = false;
		m_initialTimeScale = Time.timeScale;
		TimeScaleManager.SetTimeScale("mp_challenge_intro", m_initialTimeScale);
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Play begin sounds
		if (beginSounds.Length > 0)
		{
			// Random.Range with ints excludes the upper bound, so any index in the array can be
			// picked.
			Sound beginSound = beginSounds[Random.Range(0, beginSounds.Length)];
			SoundManager.Instance.PlaySound(beginSound, SoundGroup.UI);
		}

		TimeScaleManager.SetTimeScale("mp_challenge_intro", 1.0f);
		GUIPiece.Get<GUIPiece_GameNetChallenge>().HideAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Show();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnUpdate()
	{
		// With an initial scale of 1 and a duration of 0.5, at 0.25 s the scale is 1 - sin(π/4) ≈
		// 0.29, reaching 0 at 0.5 s.
		TimeScaleManager.SetTimeScale("mp_challenge_intro", m_initialTimeScale - Mathf.Sin(Mathf.Min(m_initialTimeScale, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.50f));

		// The flag keeps the flash to one per opening.
		if (!m_hasFlashedChallenge && TimeSinceOpen >= flashChallengeDelay)
		{
			GUIPiece.Get<GUIPiece_GameNetChallenge>().Flash(FlashSpeedScale);
			m_hasFlashedChallenge = true;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
}
