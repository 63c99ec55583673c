/*
 * Turns flame and smoke emission on or off from a burn percentage that callers pass in, and plays
 * a random singe sound at most every 0.3 seconds while the burn is full. It also holds a pivot at
 * zero rotation. Awake builds the audio source, each enable resets it, and the sound manager's
 * stop event stops it.
 */
using System;
using UnityEngine;

public class FXBurnEffects : MonoBehaviour
{
	public ParticleSystem flameParticles;

	public ParticleSystem smokeParticles;

	public Transform identityRotationPivot;

	public AudioSourceSettings audioSourceSettings;

	public Sound[] singeSounds;

	[Range(0f, 1f)]
	public float audioVolume = 1f;

	private const float TimeBetweenSingeSounds = 0.3f;

	private AudioSource m_audio;

	private float m_lastBurnPercent;

	private float m_lastSingeSoundTime;

	public void SetBurnAmount(float burnPercent)
	{
		// Any burn above zero emits; only a burn of 1 or more triggers singe sounds.
		bool flag = burnPercent > 0f;
		bool flag2 = burnPercent >= 1f;
		if ((bool)flameParticles)
		{
			flameParticles.enableEmission = flag;
		}
		if ((bool)smokeParticles)
		{
			smokeParticles.enableEmission = flag;
		}
		float time = Time.time;
		if (flag2 && time >= m_lastSingeSoundTime + 0.3f)
		{
			if (singeSounds.Length > 0)
			{
				int index = UnityEngine.Random.Range(0, singeSounds.Length);
				// Looping is switched off around the one-shot, then set back to true.
				m_audio.loop = false;
				m_audio.PlayOneShot(singeSounds[index].clip, audioVolume);
				m_audio.loop = true;
			}
			m_lastSingeSoundTime = time;
		}
		m_lastBurnPercent = burnPercent;
	}

	private void OnStopSFX()
	{
		m_audio.Stop();
	}

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
	}

	private void OnEnable()
	{
		m_lastBurnPercent = 0f;
		m_lastSingeSoundTime = 0f;
		m_audio.Stop();
		m_audio.volume = 1f;
		SoundManager.StopSFX += OnStopSFX;
	}

	private void OnDisable()
	{
		m_audio.Stop();
		SoundManager.StopSFX -= OnStopSFX;
	}

	private void FixedUpdate()
	{
		identityRotationPivot.rotation = Quaternion.identity;
	}

	private void OnDrawGizmosSelected()
	{
		Vector3 vector = new Vector3(1.8f, 0f);
		Vector3 vector2 = new Vector3(0f, 1f);
		Gizmos.color = Color.black;
		Gizmos.DrawLine(base.transform.position + vector - vector2, base.transform.position + vector + vector2);
		Gizmos.color = Color.yellow;
		// The yellow bar's height shows the last burn percent against the black full-scale line.
		Gizmos.DrawLine(base.transform.position + vector - vector2, base.transform.position + vector - vector2 + vector2 * 2f * m_lastBurnPercent);
	}
}
