/*
 * Plays a sleeping creature's stir reaction. A coroutine waits until either a collider enters or
 * the game-load screen opens. After stirDelay it silences the particles and sounds and sets the
 * stir animation bool. On a load it stops there. Otherwise it resumes after stirDuration and waits
 * again. When a player spawns, the object deactivates, and OnDisable removes the event handlers
 * and stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class SleepingTrigger : MonoBehaviour
{
	public ModelRenderer model;
	public ParticleSystem[] particles;
	public SoundEffect[] sounds;

	public string stirAnimationBool = "sleep_stir";

	public float stirDelay = 0.15f;
	public float stirDuration = 0.25f;

	private bool m_isTriggered;
	private bool m_isAboutToStart;

	private void OnGameLoadScreenOpened(GUIScreen screen)
	{
		m_isAboutToStart = true;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		m_isTriggered = true;
	}

	private void OnPlayerSpawned(Player player)
	{
		// Zero-delay Invoke moves the deactivation out of the event callback into a later frame.
		Invoke("Deactivate", 0.0f);
	}

	private void Deactivate()
	{
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		// These subscriptions are paired with removals in OnDisable, so handlers do not pile up
		// across repeated enables.
		GUIScreen.Get<GUIScreen_GameLoad>().Opened += OnGameLoadScreenOpened;
		Mission.PlayerSpawned += OnPlayerSpawned;

		m_isTriggered = false;
		m_isAboutToStart = false;

		StartCoroutine(UpdateSleeping());
	}

	private void OnDisable()
	{
		GUIScreen.Get<GUIScreen_GameLoad>().Opened -= OnGameLoadScreenOpened;
		Mission.PlayerSpawned -= OnPlayerSpawned;

		StopAllCoroutines();
	}

	private IEnumerator UpdateSleeping()
	{
		while (true)
		{
			while (!m_isTriggered && !m_isAboutToStart)
			{
				yield return null;
			}

			yield return new WaitForSeconds(this.stirDelay);

			ListUtils.ForEach(this.particles, p => p.enableEmission = false);
			ListUtils.ForEach(this.sounds, s => s.StopSound());
			
			model.SetBool(stirAnimationBool, true);

			// When the game is about to start, the loop ends and the creature is left stirring
			// with its effects off.
			if (m_isAboutToStart)
				break;

			yield return new WaitForSeconds(this.stirDuration);

			model.SetBool(stirAnimationBool, false);

			ListUtils.ForEach(this.particles, p => p.enableEmission = true);
			ListUtils.ForEach(this.sounds, s => s.PlaySound());

			// Cleared only after the stir finishes, so entries during a stir do not queue a second
			// one.
			m_isTriggered = false;
		}
	}
}
