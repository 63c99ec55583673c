/*
 * Plays one sound picked at random from its list, on its own source or one built from the
 * settings, whenever asked; the global StopSFX event stops it.
 */
using UnityEngine;

public class RandomSoundEffect : MonoBehaviour
{
	public AudioSourceSettings audioSourceSettings;
	public Sound[] sounds = new Sound[0];
	public float volume = 1f;

	private AudioSource m_audio;

	public void PlayRandomSound()
	{
		if (sounds.Length > 0)
		{
			m_audio.PlayOneShot(sounds[Random.Range(0, sounds.Length)].clip);
		}
	}

	private void OnStopSFX()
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
		SoundManager.StopSFX += OnStopSFX;
	}

	private void OnDisable()
	{
		SoundManager.StopSFX -= OnStopSFX;
	}
}
