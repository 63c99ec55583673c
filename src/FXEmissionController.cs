/*
 * Plays every child particle system when enabled, optionally stops emission after autoDisableDelay
 * seconds, and returns the object to the pool once the last particle is gone. Emission is forced
 * off and then started by a zero-delay Invoke. The m_shouldDespawn flag makes Update poll for
 * remaining particles.
 */
using UnityEngine;

public class FXEmissionController : MonoBehaviour
{
	private ParticleSystem[] m_particleSystems;

	private bool m_shouldDespawn;

	public float autoDisableDelay = -1f;

	public void Despawn()
	{
		// Despawns at once, without waiting for live particles to die out.
		ParticleSystem[] particleSystems = m_particleSystems;
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.enableEmission = false;
		}
		m_shouldDespawn = false;
		Pool.Despawn(base.gameObject);
	}

	public void DisableEmissionAndDespawn()
	{
		ParticleSystem[] particleSystems = m_particleSystems;
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.enableEmission = false;
		}
		m_shouldDespawn = true;
	}

	private void BeginEmission()
	{
		ParticleSystem[] particleSystems = m_particleSystems;
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.enableEmission = true;
		}
		m_shouldDespawn = false;
		if (autoDisableDelay > 0f)
		{
			Invoke("DisableEmissionAndDespawn", autoDisableDelay);
		}
	}

	private void TryDespawnIfNoEmission()
	{
		ParticleSystem[] particleSystems = m_particleSystems;
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			// A single living particle in any system keeps the object alive for another frame.
			if (particleSystem.particleCount > 0)
			{
				return;
			}
		}
		m_shouldDespawn = false;
		Pool.Despawn(base.gameObject);
	}

	private void Awake()
	{
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	private void OnEnable()
	{
		// A pending despawn carries over a disable, so re-enabling finishes it instead of
		// restarting emission.
		if (m_shouldDespawn)
		{
			TryDespawnIfNoEmission();
			return;
		}
		ListUtils.ForEach(m_particleSystems, delegate(ParticleSystem p)
		{
			p.enableEmission = false;
		});
		Invoke("BeginEmission", 0f);
	}

	private void OnDisable()
	{
		CancelInvoke();
	}

	private void Update()
	{
		if (m_shouldDespawn)
		{
			TryDespawnIfNoEmission();
		}
	}
}
