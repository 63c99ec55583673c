/*
 * SurfaceEffect holds the particle prefabs and sounds configured for one physics material.
 * SurfaceEffectInstance applies one such config at runtime. Initialise clones the prefabs under
 * the given transforms with emission off. The IsMovingOnSurface and HeightAboveGround setters then
 * switch emission and the looping move sound. UpdateEffects, called with elapsed time, fades the
 * sticky particles after movement stops. Deactivate and Clear reset the state, and Clear also
 * removes live particles.
 */
using UnityEngine;

[System.Serializable]
public class SurfaceEffect {
	public PhysicsMaterial2D material;
	public ParticleSystem moveParticles;
	public ParticleSystem stickyParticles;
	public ParticleSystem hoverParticles;

	public Sound moveSound;
	public Sound jumpSound;
	public Sound[] landSounds;

	[System.Serializable]
	public class FootstepSoundConfig
	{
		public FootstepType footstepType;
		public Sound[] sounds;
	}

	public FootstepSoundConfig[] footstepSounds;

	public GameObject impactEffect;
}

[System.Serializable]
public class SurfaceEffectInstance
{
	/// <summary>
	/// This is how many seconds the sticky particles take to fade out after movement stops.
	/// </summary>
	private const float MaxStickyDuration = 2f;
    /// <summary>
    /// Hover particles emit only while the height above ground is at or below this value.
    /// </summary>
    private const float MaxHoverDistance = 7f;

	private AudioSource m_audio;
	private SurfaceEffect m_surfaceEffect;

	private ParticleSystem m_moveParticlesInstance;
	private ParticleSystem m_stickyParticlesInstance;
	private ParticleSystem m_hoverParticlesInstance;

	private float m_stickyDisableTimer;

	public SurfaceEffect SurfaceConfig
	{
		get
		{
			return m_surfaceEffect;
		}
	}

	private bool m_isMovingOnSurface;

	public bool IsMovingOnSurface
	{
		set
		{
			// The setter acts only when the value changes, so setting the same value again does
			// not restart the sound or the particles.
			if (value != m_isMovingOnSurface)
			{
				m_isMovingOnSurface = value;

				if (m_moveParticlesInstance)
				{
					m_moveParticlesInstance.enableEmission = value;
				}

				if (m_stickyParticlesInstance)
				{
					if (!value)
					{
						// Stopping does not cut sticky emission here. It starts the timer, and
						// UpdateEffects fades the emission out.
						m_stickyDisableTimer = MaxStickyDuration;
					}
					else
					{
						m_stickyDisableTimer = 0f;
						// The full rate is restored from the prefab because the fade lowers the
						// instance's own rate.
						m_stickyParticlesInstance.emissionRate = m_surfaceEffect.stickyParticles.emissionRate;
						m_stickyParticlesInstance.enableEmission = true;
					}
				}

				if (m_audio && m_surfaceEffect.moveSound && m_surfaceEffect.moveSound.clip)
				{
					if (value)
					{
						m_audio.clip = m_surfaceEffect.moveSound.clip;
						m_audio.loop = true;
						// The sound starts at a random sample, so it does not audibly restart from
						// the beginning each time.
						m_audio.timeSamples = UnityEngine.Random.Range(0, m_surfaceEffect.moveSound.clip.samples);
						m_audio.Play();
					}
					else
					{
						m_audio.Stop();
					}
				}
			}
		}

		get
		{
			return m_isMovingOnSurface;
		}
	}

	private float m_heightAboveGround;

	public float HeightAboveGround
	{
		set
		{
			m_heightAboveGround = value;

            if (m_hoverParticlesInstance)
            {
                // With the limit of 7, a height of 3 turns emission on and a height of 8 turns it
                // off.
                m_hoverParticlesInstance.enableEmission = IsHovering;
            }
		}

		get
		{
			return m_heightAboveGround;
		}
	}

    public bool IsHovering
    {
        get
        {
            return m_heightAboveGround <= MaxHoverDistance;
        }
    }

	public void Deactivate()
	{
		IsMovingOnSurface = false;

		// This writes the field directly, so hover emission is not switched here. A height of 0
		// also counts as hovering.
		m_heightAboveGround = 0f;

		// Unlike the IsMovingOnSurface setter, this calls m_audio without checking it, so
		// Initialise must have been given an audio source.
		m_audio.Stop();
	}

    public void Clear()
    {
		// Deactivate only starts the sticky fade. The lines below then cut all emission at once
		// and clear the live particles.
		Deactivate();

		if (m_moveParticlesInstance)
		{
			m_moveParticlesInstance.enableEmission = false;
			m_moveParticlesInstance.Clear();
		}

        if (m_stickyParticlesInstance)
        {
			m_stickyParticlesInstance.enableEmission = false;
			m_stickyParticlesInstance.Clear();
        }

		if (m_hoverParticlesInstance)
		{
			m_hoverParticlesInstance.enableEmission = false;
			m_hoverParticlesInstance.Clear();
		}
    }

	public void OnStopSFX()
	{
		m_audio.Stop();
	}

	/// <summary>
	/// This must run before the other members are used, because it sets the config they read. Any
	/// prefab left null gets no instance, and the code elsewhere checks for that.
	/// </summary>
	public void Initialise(SurfaceEffect surfaceEffect, AudioSource audio, Transform moveEffectsTransform, Transform hoverEffectsTransform)
	{
		m_surfaceEffect = surfaceEffect;

		m_audio = audio;

		if (m_surfaceEffect.moveParticles)
		{
			m_moveParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(m_surfaceEffect.moveParticles, moveEffectsTransform);
			m_moveParticlesInstance.enableEmission = false;
		}

		if (m_surfaceEffect.stickyParticles)
		{
			m_stickyParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(m_surfaceEffect.stickyParticles, moveEffectsTransform);
			m_stickyParticlesInstance.enableEmission = false;
		}

		if (m_surfaceEffect.hoverParticles)
		{
			m_hoverParticlesInstance = TransformUtils.Instantiate<ParticleSystem>(m_surfaceEffect.hoverParticles, hoverEffectsTransform);
			m_hoverParticlesInstance.enableEmission = false;
		}
	}

	public void UpdateEffects(float deltaTime)
	{
		// Update sticky particles lazily (e.g. delay fade).
		if (m_stickyDisableTimer > 0f)
		{
			m_stickyDisableTimer -= deltaTime;
			if (m_stickyDisableTimer <= 0f)
			{
				m_stickyParticlesInstance.enableEmission = false;
			}
			else
			{
				// For example, with 0.5 s of 2 s remaining, the rate is 25% of the prefab's rate.
				m_stickyParticlesInstance.emissionRate = m_surfaceEffect.stickyParticles.emissionRate * (m_stickyDisableTimer / MaxStickyDuration);
			}
		}
	}
}
