/*
 * Plays the jetpack acceleration clip through a three-state machine driven by ActorLiftInput. Lift
 * above 0.2 starts the clip, and dropping below 0.2 fades it out over accelSoundFadeTime. After
 * accelSoundCooldown the machine returns to Idle, which stops the clip.
 */
using UnityEngine;

public class JetpackSounds : MonoBehaviour
{
	private enum State
	{
		Idle,
		Accelerating,
		Falling
	}

	public float accelSoundFadeTime = 0.4f;

	public float accelSoundCooldown = 0.8f;

	public AudioSourceSettings audioSourceSettings;

	public Sound accelSound;

	private AudioSource m_audio;

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	public float ActorLiftInput { get; set; }

	private void OnStateEntered(State state)
	{
		switch (state)
		{
		case State.Idle:
			m_audio.Stop();
			break;
		case State.Accelerating:
			m_audio.Stop();
			m_audio.clip = accelSound.clip;
			m_audio.Play();
			m_audio.volume = 1f;
			break;
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (m_state.State)
		{
		case State.Idle:
			if (ActorLiftInput > 0.2f)
			{
				m_state.SetState(State.Accelerating);
			}
			break;
		case State.Accelerating:
			if (ActorLiftInput < 0.2f)
			{
				m_state.SetState(State.Falling);
			}
			break;
		case State.Falling:
			// Example: with fade 0.4 and cooldown 0.8, volume is half at 0.2 s and silent from 0.4
			// s until Idle at 0.8 s.
			m_audio.volume = Mathf.Lerp(1f, 0f, Mathf.Clamp01(stateGameTime / accelSoundFadeTime));
			if (stateGameTime >= accelSoundCooldown)
			{
				m_state.SetState(State.Idle);
			}
			break;
		}
	}

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
		m_audio.loop = false;
		m_state.StateEntered += OnStateEntered;
		m_state.StateUpdated += OnStateUpdated;
	}

	private void OnEnable()
	{
		// Resets the input so that re-enabling starts in Idle without a stale lift value.
		ActorLiftInput = 0f;
		m_state.SetState(State.Idle);
	}

	private void OnDisable()
	{
		m_audio.Stop();
	}

	private void Update()
	{
		m_state.UpdateState();
	}
}
