using UnityEngine;

/// <summary>
/// Plays water sounds and particles for an Actor, switching between Disabled, Surface and
/// Underwater each physics step.
/// </summary>
public class FXWaterEffects : MonoBehaviour
{
	public enum State
	{
		/// <summary>
		/// Not in water.
		/// </summary>
		Disabled,
		/// <summary>
		/// Mid-level in water.
		/// </summary>
		Surface,
		/// <summary>
		/// Deep enough to go underwater.
		/// </summary>
		Underwater
	}

	public ParticleSystem underwaterParticles;
	public FXTrail underwaterTrail;
	public float underwaterTrailMaxStartWidth = 2f;
	public ParticleSystem skimParticles;
	public ParticleSystem enterSplashParticles;
	public ParticleSystem exitSplashParticles;
	public ParticleSystem dripParticles;
	public Transform surfacePivot;

	public float radius = 1f;
	public float underwaterSubmergedRatio = 0.5f;
	public float minTimeBetweenLands = 0.5f;

	public AudioSourceSettings audioSourceSettings;
	public Sound jumpSound;
	public Sound landSound;
	public Sound skimSound;
	public Sound splashSound;
	public Sound underwaterSound;

	private AudioSource m_audio;
	private Actor m_actor;
	private State m_state;

	private AudioClip m_currentLoopingSound;

	/// <summary>
	/// Audio will be flaky if we land multiple times at the same time (e.g. on platforms), so we enforce a timer between consecutive lands.
	/// </summary>
	private float m_lastLandTime;

	/// <summary>
	/// The Actor monitored by the effect.
	/// </summary>
	public Actor Actor
	{
		set
		{
			m_actor = value;
		}
	}

	/// <summary>
	/// Call when jumping from land into water.
	/// </summary>
	public void Jump()
	{
		if (jumpSound && jumpSound.clip)
		{
			// Loop is turned off around PlayOneShot and restored so a looping underwater clip on
			// the same source keeps looping.
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().PlayOneShot(jumpSound.clip);
			GetComponent<AudioSource>().loop = true;
		}
	}

	/// <summary>
	/// Call when landing on water.
	/// </summary>
	public void Land(float speedTowardsContact)
	{
		// Lands closer together than minTimeBetweenLands are dropped; speedTowardsContact has no
		// effect.
		if (landSound && landSound.clip && (Time.time - m_lastLandTime) > minTimeBetweenLands)
		{
			m_lastLandTime = Time.time;
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().PlayOneShot(landSound.clip);
			GetComponent<AudioSource>().loop = true;
		}
	}

	/// <summary>
	/// Call when grazing through, or floating on top of, water.
	/// </summary>
	/// <param name="waterPosition"></param>
	/// <param name="waterNormal"></param>
	public void Skim(Vector3 waterPosition, Vector3 waterNormal)
	{
		if (skimSound && skimSound.clip)
		{
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().PlayOneShot(skimSound.clip);
			GetComponent<AudioSource>().loop = true;
		}

		if (skimParticles)
		{
			surfacePivot.position = waterPosition;
			RotateToNormal(waterNormal);
			skimParticles.Play();
		}
	}

	/// <summary>
	/// Call when moving into water.
	/// </summary>
	/// <param name="waterPosition"></param>
	/// <param name="waterNormal"></param>
	/// <param name="normalSpeed">Velocity component perpendicular to water plane.</param>
	public void Splash(Vector3 waterPosition, Vector3 waterNormal, float normalSpeed)
	{
		// Only entries with a normal speed of at least 10 splash; slower entries make no sound or
		// particles.
		float minSplashSpeed = 10f;

		if (normalSpeed >= minSplashSpeed)
		{
			if (splashSound && splashSound.clip)
			{
				GetComponent<AudioSource>().loop = false;
				GetComponent<AudioSource>().PlayOneShot(splashSound.clip);
				GetComponent<AudioSource>().loop = true;
			}

			if (enterSplashParticles)
			{
				surfacePivot.position = waterPosition;
				RotateToNormal(waterNormal);
				enterSplashParticles.Play();
			}
		}
	}

	private void PlayLoopingSound(Sound loopingSound)
	{
		if (!loopingSound)
		{
			return;
		}

		// The stored clip is replaced even when the new Sound has no clip.
		m_currentLoopingSound = loopingSound.clip;

		if (m_currentLoopingSound)
		{
			GetComponent<AudioSource>().clip = m_currentLoopingSound;
			GetComponent<AudioSource>().loop = true;
			GetComponent<AudioSource>().Play();
		}
	}

	private void SetState(State newState)
	{
		// Exiting status.
		if (newState != m_state)
		{
			switch (m_state)
			{
				case State.Underwater:
					if (underwaterParticles)
					{
						underwaterParticles.Stop();
					}
					// Exiting Underwater assumes underwaterTrail, Ocean.Instance and m_actor are
					// all set.
					underwaterTrail.gameObject.SetActive(false);

					// Calc effective water depth.
					Vector2 normal = Vector3.up;
					float effectiveWaterDepth = 0f;
					Vector3 ourPosition = transform.position;
					Ocean.Instance.GetHeightAndNormal(ourPosition.x, ref effectiveWaterDepth, ref normal);
					if (River.Instance)
					{
						Vector3 riverNormal = Vector3.up;
						float riverHeight = 0f;
						if (River.Instance.GetHeightAndNormal(ourPosition.x, ref riverHeight, ref riverNormal))
						{
							// The higher of the ocean and river surfaces counts, and its normal is
							// used for the exit splash.
							if (riverHeight > effectiveWaterDepth)
							{
								effectiveWaterDepth = riverHeight;
								normal = riverNormal;
							}
						}
					}
					ourPosition.y = effectiveWaterDepth;

					// Splash out of water.
					float normalSpeed = Vector3.Dot(m_actor.Velocity, normal);
					float minSplashSpeed = 10f;
					// An exit splash needs the actor to be moving out along the surface normal at
					// 10 or more.
					if (normalSpeed >= minSplashSpeed)
					{
						if (splashSound && splashSound.clip)
						{
							GetComponent<AudioSource>().loop = false;
							GetComponent<AudioSource>().PlayOneShot(splashSound.clip);
							GetComponent<AudioSource>().loop = true;
						}

						if (exitSplashParticles)
						{
							surfacePivot.position = ourPosition;
							RotateToNormal(normal);
							exitSplashParticles.Play();
						}

						if (dripParticles)
						{
							dripParticles.Play();
						}
					}

					break;
			}

			// Enter new status.
			switch (newState)
			{
				case State.Disabled:
					// Going to Disabled stops every sound on the source, including the underwater
					// loop.
					m_audio.Stop();
					break;
				case State.Surface:
					break;
				case State.Underwater:
					if (underwaterParticles)
					{
						underwaterParticles.Play();
					}
					underwaterTrail.gameObject.SetActive(true);
					PlayLoopingSound(underwaterSound);
					break;
			}

			m_state = newState;
		}
	}

	private void RotateToNormal(Vector3 normal)
	{
		surfacePivot.rotation = GeometryUtils.QuaternionFromUp(normal);
	}

	void OnStopSFX()
	{
		m_audio.Stop();
	}

	void Awake()
	{
		// The source comes from audioSourceSettings, so m_audio is not necessarily the AudioSource
		// that GetComponent returns in the one-shot calls.
		m_audio = audioSourceSettings.CreateSource(gameObject);
	}

	void OnEnable()
	{
		m_currentLoopingSound = null;
		m_lastLandTime = 0f;
		// The trail starts hidden and is only turned on when the state enters Underwater.
		underwaterTrail.gameObject.SetActive(false);
		m_audio.Stop(); // Fix mute after Level restart it former sound still playing after a water test.
		SoundManager.StopSFX += OnStopSFX;
	}

	void OnDisable()
	{
		SetState(State.Disabled);
		SoundManager.StopSFX -= OnStopSFX;
	}

	private void FixedUpdate()
	{
		if (!m_actor)
		{
			return;
		}

		// Depth is measured in units of radius and clamped to 0..1; with radius 1 and a depth of
		// 0.6 the ratio is 0.6, which is Underwater at the default threshold of 0.5.
		float submergedRatio = Mathf.Clamp01(m_actor.LastWaterDepth / radius);

		if (submergedRatio >= underwaterSubmergedRatio)
		{
			SetState(State.Underwater);
		}
		else if (submergedRatio > 0f)
		{
			SetState(State.Surface);
		}
		else
		{
			SetState(State.Disabled);
		}
	}
}
