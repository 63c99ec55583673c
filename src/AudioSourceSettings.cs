/*
 * Shared asset that holds audio source setup. CreateSource adds a new AudioSource to a game
 * object, and ApplySettings copies every field onto a source while also forcing no play on awake,
 * no loop and no Doppler.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSourceSettings : ScriptableObject
{
	public AudioMixerGroup audioMixerGroup;

	public AudioRolloffMode rolloffMode = AudioRolloffMode.Linear;

	public float minDistance = 20f;

	public float maxDistance = 100f;

	public bool use3DAttenuation = true;

	public float reverbZoneMix = 1f;

	public float audioSourceVolume = 1f;

	public bool bypassEffects;

	public bool bypassListenerEffects;

	public bool bypassReverbZones;

	public SoundGroup soundGroup;

	public AudioSource CreateSource(GameObject gameObject)
	{
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		ApplySettings(audioSource);
		return audioSource;
	}

	public void ApplySettings(AudioSource audio)
	{
		// Callers that need looping must set loop after this call, because it resets loop to
		// false.
		audio.playOnAwake = false;
		audio.loop = false;
		audio.outputAudioMixerGroup = audioMixerGroup;
		audio.rolloffMode = rolloffMode;
		audio.minDistance = minDistance;
		audio.maxDistance = maxDistance;
		audio.dopplerLevel = 0f;
		// With 3D attenuation the source uses full spatial blend; otherwise it plays fully 2D.
		audio.spatialBlend = (use3DAttenuation ? 1f : 0f);
		audio.bypassEffects = bypassEffects;
		audio.bypassListenerEffects = bypassListenerEffects;
		audio.bypassReverbZones = bypassReverbZones;
		audio.reverbZoneMix = reverbZoneMix;
		audio.volume = audioSourceVolume;
	}
}
