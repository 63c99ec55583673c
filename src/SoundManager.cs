/*
 * Plays the game's sounds, music and stings. Sound effects go to one source per SoundGroup, music
 * loops on its own source, and a sting plays on a third, optionally holding the music until it is
 * over. The music and SFX switches are kept in PlayerPrefs; switching SFX off raises StopSFX so
 * objects with their own sources stop too. Ducking and the music lowpass are requests by key: a
 * group plays at the lowest volume any key asks for, and the music is lowpassed (played at
 * lowpassVolume) while any key asks for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
	private const string MusicEnabledKey = "music_enabled";
	private const string SFXEnabledKey = "sfx_enabled";

	public static Action StopSFX;

	public TransitionSoundMapping[] transitionSounds = new TransitionSoundMapping[0];
	public float lowpassVolume = 0.4f;

	private Dictionary<SoundGroup, AudioSource> m_sfxSources = new Dictionary<SoundGroup, AudioSource>();
	private AudioSource m_musicSource;
	private AudioSource m_stingSource;
	private Sound m_currentMusic;
	private Sound m_currentSting;
	private bool m_isMusicHeldBySting;
	private bool m_isMusicPaused;
	private float m_musicVolumeScale = 1f;
	private Dictionary<DuckGroup, Dictionary<string, float>> m_ducks = new Dictionary<DuckGroup, Dictionary<string, float>>();
	private HashSet<string> m_lowpassKeys = new HashSet<string>();

	public bool MusicEnabled
	{
		get
		{
			return PlayerPrefs.GetInt(MusicEnabledKey, 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(MusicEnabledKey, value ? 1 : 0);
			UpdateMusicSource();
		}
	}

	public bool SFXEnabled
	{
		get
		{
			return PlayerPrefs.GetInt(SFXEnabledKey, 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(SFXEnabledKey, value ? 1 : 0);
			if (!value && StopSFX != null)
			{
				StopSFX();
			}
		}
	}

	public void PlaySound(Sound sound, SoundGroup group)
	{
		if (sound && SFXEnabled)
		{
			AudioSource source = m_sfxSources[group];
			source.volume = GetDuckVolume(group == SoundGroup.UI ? DuckGroup.UI : DuckGroup.World);
			source.PlayOneShot(sound.clip);
		}
	}

	public void PlayRandomSound(Sound[] sounds, SoundGroup group)
	{
		if (sounds.Length > 0)
		{
			PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Length)], group);
		}
	}

	public Sound GetTransitionShowSound(TransitionSoundType type)
	{
		TransitionSoundMapping mapping = Array.Find(transitionSounds, m => m.type == type);
		return mapping != null ? mapping.onShow : null;
	}

	public Sound GetTransitionHideSound(TransitionSoundType type)
	{
		TransitionSoundMapping mapping = Array.Find(transitionSounds, m => m.type == type);
		return mapping != null ? mapping.onHide : null;
	}

	/// <summary>
	/// Starts looping the music; the track already playing goes on unless restart is set.
	/// </summary>
	public void PlayMusic(Sound music, bool restart)
	{
		if (!music || (music == m_currentMusic && m_musicSource.isPlaying && !restart))
		{
			return;
		}
		m_currentMusic = music;
		m_musicSource.clip = music.clip;
		m_musicSource.loop = true;
		m_musicSource.Play();
		UpdateMusicSource();
	}

	public void StopMusic()
	{
		m_currentMusic = null;
		m_musicSource.Stop();
	}

	public void PauseMusic(bool pause)
	{
		m_isMusicPaused = pause;
		UpdateMusicSource();
	}

	public void SetMusicVolumeScale(float scale)
	{
		m_musicVolumeScale = scale;
		UpdateMusicSource();
	}

	public void SetMusicLowpass(string key, bool enable, bool fade)
	{
		if (enable)
		{
			m_lowpassKeys.Add(key);
		}
		else
		{
			m_lowpassKeys.Remove(key);
		}
		UpdateMusicSource();
	}

	public void DuckChannel(DuckGroup group, string key, float volume)
	{
		Dictionary<string, float> ducks;
		if (!m_ducks.TryGetValue(group, out ducks))
		{
			ducks = new Dictionary<string, float>();
			m_ducks[group] = ducks;
		}
		if (volume >= 1f)
		{
			ducks.Remove(key);
		}
		else
		{
			ducks[key] = volume;
		}
		UpdateMusicSource();
	}

	/// <summary>
	/// Plays the sting; with holdMusic the music is silent until the sting ends or is stopped.
	/// </summary>
	public void PlaySting(Sound sting, bool holdMusic)
	{
		if (!sting || !SFXEnabled)
		{
			return;
		}
		m_currentSting = sting;
		m_stingSource.clip = sting.clip;
		m_stingSource.loop = false;
		m_stingSource.Play();
		m_isMusicHeldBySting = holdMusic;
		UpdateMusicSource();
	}

	public void StopSting(Sound sting)
	{
		if (sting == m_currentSting)
		{
			m_stingSource.Stop();
			m_currentSting = null;
			m_isMusicHeldBySting = false;
			UpdateMusicSource();
		}
	}

	public bool IsPlayingSting()
	{
		return m_currentSting && m_stingSource.isPlaying;
	}

	private float GetDuckVolume(DuckGroup group)
	{
		float volume = 1f;
		Dictionary<string, float> ducks;
		if (m_ducks.TryGetValue(group, out ducks))
		{
			foreach (float duck in ducks.Values)
			{
				volume = Mathf.Min(volume, duck);
			}
		}
		return volume;
	}

	private void UpdateMusicSource()
	{
		m_musicSource.mute = !MusicEnabled || m_isMusicPaused || m_isMusicHeldBySting;
		m_musicSource.volume = m_musicVolumeScale * GetDuckVolume(DuckGroup.Music) * (m_lowpassKeys.Count > 0 ? lowpassVolume : 1f);
	}

	protected override void Awake()
	{
		base.Awake();
		foreach (SoundGroup group in Enum.GetValues(typeof(SoundGroup)))
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			m_sfxSources[group] = source;
		}
		m_musicSource = gameObject.AddComponent<AudioSource>();
		m_musicSource.playOnAwake = false;
		m_stingSource = gameObject.AddComponent<AudioSource>();
		m_stingSource.playOnAwake = false;
		UpdateMusicSource();
	}

	private void Update()
	{
		if (m_isMusicHeldBySting && !m_stingSource.isPlaying)
		{
			m_currentSting = null;
			m_isMusicHeldBySting = false;
			UpdateMusicSource();
		}
	}
}
