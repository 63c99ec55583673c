/*
 * A one-shot trigger that fires on the first collider to enter. It spawns pooled prefabs, toggles
 * two lists of objects, optionally stops particle emission, and raises a static event when a
 * player exists. OnEnable puts everything back to its pre-trigger state and re-arms it, so the
 * trigger can be reused after being pooled or toggled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiEffectTrigger : MonoBehaviour
{
	[Serializable]
	public class TriggerSpawnData
	{
		public GameObject spawnPrefab;
		public Transform spawnTransform;
	}

	public delegate void OnPlayerTriggerMultiEffectDelegate(Player player, MultiEffectTrigger multiEffectTrigger);
	/// <summary>
	/// Static event shared by every instance; it is raised only when Player.Instance exists at
	/// trigger time.
	/// </summary>
	public static OnPlayerTriggerMultiEffectDelegate PlayerTriggeredMultiEffect;

	public string category;

	public TriggerSpawnData[] spawnOnTrigger;

	public GameObject[] enableOnTrigger;
	public GameObject[] disableOnTrigger;
	public bool disableEmissionOnTrigger;
	public GameObject findParticleSystemsRoot;

	bool m_isTriggered;
	List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();

	void OnTriggerEnter2D(Collider2D collider)
	{
		// Any collider can fire it, not only the player; later entries are ignored until OnEnable
		// clears the flag.
		if (m_isTriggered == false)
		{
			m_isTriggered = true;

			for (int index = 0; index < this.spawnOnTrigger.Length; ++index)
			{
				// A spawn entry with no spawnTransform spawns at this trigger's own transform.
				Transform spawnTransform = this.spawnOnTrigger[index].spawnTransform ? this.spawnOnTrigger[index].spawnTransform : this.transform;

				Pool.Spawn(this.spawnOnTrigger[index].spawnPrefab, spawnTransform.position, spawnTransform.rotation);
			}

			for (int index = 0; index < this.enableOnTrigger.Length; ++index)
			{
				this.enableOnTrigger[index].SetActive(true);
			}

			for (int index = 0; index < this.disableOnTrigger.Length; ++index)
			{
				this.disableOnTrigger[index].SetActive(false);
			}

			if (this.disableEmissionOnTrigger)
			{
				// The list stays empty unless Start filled it, which happens only when
				// findParticleSystemsRoot is set.
				for (int index = 0; index < m_particleSystems.Count; index++)
				{
					var em = m_particleSystems[index].emission;
					em.enabled = false;
				}
			}

			if (PlayerTriggeredMultiEffect != null && Player.Instance)
			{
				PlayerTriggeredMultiEffect(Player.Instance, this);
			}
		}
	}

	protected virtual void Start()
	{
		if(this.disableEmissionOnTrigger && this.findParticleSystemsRoot)
		{
			// Collected once, including inactive children. OnEnable runs before Start on the first
			// activation, so the list is still empty at that point.
			this.findParticleSystemsRoot.GetComponentsInChildren<ParticleSystem>(true, m_particleSystems);
		}
	}

	protected virtual void OnEnable()
	{
		// Mirrors OnTriggerEnter2D in reverse, so a re-enabled trigger starts from its untriggered
		// look.
		m_isTriggered = false;

		for (int index = 0; index < this.enableOnTrigger.Length; ++index)
		{
			this.enableOnTrigger[index].SetActive(false);
		}

		for (int index = 0; index < this.disableOnTrigger.Length; ++index)
		{
			this.disableOnTrigger[index].SetActive(true);
		}

		if (this.disableEmissionOnTrigger)
		{
			for (int index = 0; index < m_particleSystems.Count; index++)
			{
				var em = m_particleSystems[index].emission;
				em.enabled = true;
			}
		}
	}
}
