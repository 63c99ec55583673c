/*
 * Loops a wind clip whose volume follows the player's height above ground. The height is mapped
 * through heightRange, and the volume eases toward that target at the fade-in and fade-out rates.
 * The source starts when the eased percent rises above zero and stops when it falls back to zero.
 */
using UnityEngine;

public class AmbienceWind : MonoBehaviour
{
	public float activationHeight = 40f;

	public FloatRange heightRange = new FloatRange(30f, 120f);

	public float fadeInDuration = 3f;

	public float fadeOutDuration = 2f;

	public AudioSourceSettings audioSourceSettings;

	public Sound windSound;

	private AudioSource m_audio;

	private float m_maxVolume;

	private float m_volumePercent;

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
		m_audio.loop = true;
		m_audio.clip = windSound.clip;
		m_audio.volume = 0f;
		m_maxVolume = audioSourceSettings.audioSourceVolume;
	}

	private void Update()
	{
		float num = 0f;
		if ((bool)Player.Instance)
		{
			num = Player.Instance.Actor.HeightAboveGround;
		}
		// Below activationHeight a silent source cannot start rising, but one that is already
		// playing keeps following the height.
		bool flag = m_audio.isPlaying || num >= activationHeight;
		float normalisedValue = heightRange.GetNormalisedValue(num);
		if (m_volumePercent < normalisedValue && flag)
		{
			// Example: with fadeInDuration 3, a 0.016 s frame raises the percent by about 0.0053,
			// capped at the target.
			m_volumePercent = Mathf.Min(m_volumePercent + Time.deltaTime / fadeInDuration, normalisedValue);
		}
		else if (m_volumePercent > normalisedValue)
		{
			m_volumePercent = Mathf.Max(m_volumePercent - Time.deltaTime / fadeOutDuration, normalisedValue);
		}
		if (m_volumePercent > 0f && !m_audio.isPlaying)
		{
			m_audio.Play();
		}
		else if (m_volumePercent <= 0f && m_audio.isPlaying)
		{
			m_audio.volume = 0f;
			m_audio.Stop();
		}
		if (m_audio.isPlaying)
		{
			// Final volume is the eased percent times the settings volume captured in Awake.
			m_audio.volume = m_volumePercent * m_maxVolume;
		}
	}
}
