/*
 * Loops an idle sound on a model once OnModelEvent receives the event named modelEventIdleStart.
 * The sound plays only while a SoundManager instance exists, and it stops on disable or on the
 * global StopSFX event.
 */
using UnityEngine;

public class ModelIdleSound : ModelDecoration
{
	public string modelEventIdleStart = "engine_start";

	public AudioSourceSettings audioSourceSettings;

	public Sound sound;

	public float volume = 1f;

	private AudioSource m_audio;

	private bool m_isStarted;

	public override ModelDecorationCategory Category
	{
		get
		{
			return ModelDecorationCategory.Audio;
		}
	}

	private void OnStopSFX()
	{
		m_audio.Stop();
	}

	private void OnModelEvent(ModelMesh.ModelEvent ev)
	{
		if (ev.name == modelEventIdleStart)
		{
			m_isStarted = true;
		}
	}

	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
		m_audio.loop = true;
		m_audio.volume = volume;
	}

	private void OnEnable()
	{
		SoundManager.StopSFX += OnStopSFX;
	}

	private void OnDisable()
	{
		m_audio.Stop();
		m_isStarted = false;
		SoundManager.StopSFX -= OnStopSFX;
	}

	private void Update()
	{
		// Restarts the clip whenever the flag is set and the source is idle, so a StopSFX halt
		// resumes on the next frame.
		if ((bool)SoundManager.Instance && m_isStarted)
		{
			if (!m_audio.isPlaying)
			{
				m_audio.clip = sound.clip;
				m_audio.Play();
			}
		}
		else
		{
			m_audio.Stop();
		}
	}
}
