/*
 * Stand-ins for Unity's audio types (the engine is not here, and nothing is heard): sources hold their settings
 * and play for their clip's length (looping ones until stopped); mixers hold their exposed values.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		public float length;
		public int samples;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;
		public float reverbZoneMix = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;
		public bool bypassReverbZones;
		public bool bypassListenerEffects;
		public bool bypassEffects;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public int timeSamples;
		bool m_Playing;
		float m_StartTime, m_StartOffset;

		/// <summary>Seconds into the clip (it runs on in unscaled time while playing).</summary>
		public float time
		{
			get { return m_StartOffset + (m_Playing ? (Time.unscaledTime - m_StartTime) * Math.Abs(pitch) : 0f); }
			set { m_StartOffset = value; m_StartTime = Time.unscaledTime; }
		}
		public bool isPlaying { get { return m_Playing && clip != null && (loop || time < clip.length); } }

		protected internal override void HostEnabled() { if (playOnAwake) Play(); }
		protected internal override void HostDisabled() { Stop(); }

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.unscaledTime;
		}
		public void Stop()
		{
			m_Playing = false;
			m_StartOffset = 0f;
		}
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
