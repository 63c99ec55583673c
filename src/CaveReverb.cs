/*
 * Drives two mixer parameters for cave reverb. Every caveReverbCheckPeriod seconds it asks the
 * physics manager whether the player is inside a cave, and each update ramps a 0 to 1 amount
 * toward in or out. Init must run first to supply the mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CaveReverb : MonoBehaviour
{
	public string caveReverbDryLevelParameter = "CaveReverbDryLevel";

	public string caveReverbMixLevelParameter = "CaveReverbMixLevel";

	public float caveReverbEnterDuration = 0.7f;

	public float caveReverbExitDuration = 0.4f;

	public float caveReverbDryDuck = 0.04f;

	public float caveReverbCheckPeriod = 0.25f;

	private AudioMixer m_audioMixer;

	private bool m_isInsideCave;

	private float m_checkInsideCaveTimer;

	private float m_caveReverbAmount;

	public void Init(AudioMixer audioMixer)
	{
		m_audioMixer = audioMixer;
		SetCaveReverbPercent(0f);
	}

	public void UpdateCaveReverb(float deltaTime)
	{
		m_checkInsideCaveTimer = Mathf.Max(0f, m_checkInsideCaveTimer - deltaTime);
		if (m_checkInsideCaveTimer <= 0f)
		{
			m_isInsideCave = (bool)Player.Instance && Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position);
			m_checkInsideCaveTimer = caveReverbCheckPeriod;
		}
		// Example: with an enter duration of 0.7, a 0.07 s step adds 0.1; the shorter exit
		// duration of 0.4 makes leaving faster than entering.
		m_caveReverbAmount = Mathf.Clamp01(m_caveReverbAmount + ((!m_isInsideCave) ? ((0f - deltaTime) / caveReverbExitDuration) : (deltaTime / caveReverbEnterDuration)));
		SetCaveReverbPercent(m_caveReverbAmount);
	}

	private void SetCaveReverbPercent(float caveReverbPercent)
	{
		m_audioMixer.SetFloat(caveReverbMixLevelParameter, Mathf.Lerp(-80f, 0f, caveReverbPercent));
		// The dry level stays near full: with duck 0.04, full reverb lerps at 0.96, which gives
		// -400.
		m_audioMixer.SetFloat(caveReverbDryLevelParameter, Mathf.Lerp(-10000f, 0f, 1f - caveReverbPercent * caveReverbDryDuck));
	}
}
