/*
 * A sound an object makes while it is enabled (a snore, a hum): played on its own source, or one
 * built from the settings, when the object is enabled, stopped when it is disabled or on the
 * global StopSFX event.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
	public AudioSourceSettings audioSourceSettings;
	public Sound sound;
	public bool loop = true;
	public bool playOnEnable = true;
	public float volume = 1f;

	private AudioSource m_audio;

	public void PlaySound()
	{
		if (sound)
		{
			m_audio.clip = sound.clip;
			m_audio.loop = loop;
			m_audio.Play();
		}
	}

	public void StopSound()
	{
		m_audio.Stop();
	}

	private void Awake()
	{
		m_audio = audioSourceSettings ? audioSourceSettings.CreateSource(gameObject) : GetComponent<AudioSource>();
		m_audio.volume *= volume;
	}

	private void OnEnable()
	{
		SoundManager.StopSFX += StopSound;
		if (playOnEnable)
		{
			PlaySound();
		}
	}

	private void OnDisable()
	{
		SoundManager.StopSFX -= StopSound;
		StopSound();
	}
}
