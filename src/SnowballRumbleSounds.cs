/*
 * Loops a rumble clip with a volume target set through IsOnGround and GrowPercentage. On the
 * ground the target is a level scaled by GrowPercentage, and in the air it is a fixed level. Each
 * fixed step the volume eases toward the target at separate rates for rising and falling.
 */
using UnityEngine;

public class SnowballRumbleSounds : MonoBehaviour
{
	public AudioSourceSettings audioSourceSettings;

	public Sound rumbleSound;

	public float minVolumeOnGround = 0.2f;

	public float maxVolumeOnGround = 1f;

	public float volumeInAir;

	public float increaseVolumeDuration = 0.4f;

	public float decreaseVolumeDuration = 1f;

	private AudioSource m_audio;

	private bool m_snapVolumeNextUpdate;

	public float GrowPercentage { get; set; }

	public bool IsOnGround { get; set; }

	private void OnStopSFX()
	{
		m_audio.Stop();
	}

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
		m_audio.loop = true;
	}

	private void OnEnable()
	{
		SoundManager.StopSFX += OnStopSFX;
		GrowPercentage = 0f;
		IsOnGround = false;
		m_audio.volume = 0f;
		// The first step after enabling jumps straight to the target instead of fading up from
		// zero.
		m_snapVolumeNextUpdate = true;
		m_audio.clip = ((bool)rumbleSound ? rumbleSound.clip : null);
		if ((bool)m_audio.clip)
		{
			m_audio.Play();
		}
	}

	private void OnDisable()
	{
		m_audio.Stop();
		SoundManager.StopSFX -= OnStopSFX;
	}

	private void FixedUpdate()
	{
		// Example: on the ground at 50% growth with the defaults, the target is 0.8 × 0.5 + 0.2 =
		// 0.6.
		float num = (IsOnGround ? ((maxVolumeOnGround - minVolumeOnGround) * GrowPercentage + minVolumeOnGround) : volumeInAir);
		if (m_snapVolumeNextUpdate)
		{
			m_audio.volume = num;
			m_snapVolumeNextUpdate = false;
		}
		else if (m_audio.volume < num)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step length.
			m_audio.volume = Mathf.Min(m_audio.volume + Time.deltaTime / increaseVolumeDuration, num);
		}
		else if (m_audio.volume > num)
		{
			m_audio.volume = Mathf.Max(m_audio.volume - Time.deltaTime / decreaseVolumeDuration, num);
		}
	}
}
