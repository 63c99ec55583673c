/*
 * Each time it is enabled, plays one randomly chosen clip after delay seconds, on its own source
 * or one built from the settings, and stops on the global StopSFX event.
 */
using UnityEngine;

public class DelayedSoundEffect : MonoBehaviour
{
	public AudioSourceSettings audioSourceSettings;

	public Sound[] sounds;

	private AudioSource m_audio;

	private bool m_hasPlayed;

	public float volume = 1f;

	public float delay = 0.1f;

	public void PlayRandomSound()
	{
		if (sounds.Length > 0)
		{
			m_audio.loop = false;
			m_audio.PlayOneShot(sounds[Random.Range(0, sounds.Length)].clip);
		}
		m_hasPlayed = true;
	}

	private void OnStopSFX()
	{
		m_audio.Stop();
	}

	private void Awake()
	{
		if (!audioSourceSettings)
		{
			m_audio = GetComponent<AudioSource>();
		}
		else
		{
			m_audio = audioSourceSettings.CreateSource(base.gameObject);
		}
		// Scales whatever volume the source already has, so volume multiplies the settings volume.
		m_audio.volume *= volume;
	}

	private void OnEnable()
	{
		m_hasPlayed = false;
		SoundManager.StopSFX += OnStopSFX;
		Invoke("PlayRandomSound", delay);
	}

	private void OnDisable()
	{
		SoundManager.StopSFX -= OnStopSFX;
		CancelInvoke();
	}
}
