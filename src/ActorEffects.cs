/*
 * Drives an actor's surface-dependent effects. Each LateUpdate picks the surface effect instance
 * that matches the material under the actor. It then positions the move and hover effect
 * transforms and the blob shadow from the actor's ground contact and raycast, and plays jump and
 * land sounds when the grounded state changes. Awake builds one SurfaceEffectInstance per entry of
 * the surface effect set, all sharing one AudioSource on the move-effects child, and every
 * instance is stepped each frame. Footstep animation events, the global stop-SFX event and
 * origin-shift events are subscribed in OnEnable and removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorEffects : MonoBehaviour
{
	const float MinTimeBetweenJumps = 0.5f; // seconds
	const float MinTimeBetweenLands = 0.5f; // seconds
	const float MaxHoverDistance = 7.0f; // metres
	const float MaxBlobShadowDistance = 20.0f; // metres
	/// <summary>
	/// A landing needs at least this contact normal speed to make a sound, and the volume ramp
	/// starts from this speed.
	/// </summary>
	const float LandSoundMinContactNormalSpeed = 3.0f; // velocity
	/// <summary>
	/// Used as the divisor of the volume ramp rather than as its end point, so full volume needs a
	/// speed of 3 + 40 = 43.
	/// </summary>
	const float LandSoundLoudestContactNormalSpeed = 40.0f; // velocity
	const float LandSoundQuietestVolume = 0.4f;
	const float MoveTrailHideDuration = 0.25f; // Time to hide move trail after spawning

	public SurfaceEffectSet surfaceEffectSet;
	public float footstepVolume = 1.0f;
	public FXTrail moveTrail;
	public Transform moveTrailNode;
	public Vector3 moveTrailOffset;
	public SpriteRenderer blobShadow;
	public AudioSourceSettings audioSourceSettings;
	public FXCameraShake groundCameraShake;
	public FXBurnEffects burnEffectsPrefab;

	/// <summary>
	/// Holds one instance per SurfaceEffect in surfaceEffectSet, created in Awake;
	/// CalculateSurfaceEffect searches it in order.
	/// </summary>
	List<SurfaceEffectInstance> m_surfaceEffectInstances = new List<SurfaceEffectInstance>();

	Actor m_actor;

	Transform m_moveEffectsTransform;
	Transform m_hoverEffectsTransform;
	FXTrail m_moveTrailInstance;
	float m_moveTrailStartSize;
	Transform m_blobShadowTransform;
	SpriteRenderer m_blobShadowInstance;

	AudioSource m_audio;

	FXBurnEffects m_burnEffectsInstance;

	/// <summary>
	/// The instance chosen by the last CalculateSurfaceEffect. It is null when no instance matches
	/// the material, and after enable, disable or an origin shift.
	/// </summary>
	SurfaceEffectInstance m_lastSurfaceEffect;
	float m_lastJumpTime;
	float m_lastLandTime;

	/// <summary>
	/// Counts down from MoveTrailHideDuration while airborne; its ratio to that duration scales the
	/// trail width.
	/// </summary>
	float m_trailDisableTimer;
	/// <summary>
	/// Grounded state from the previous LateUpdate, compared with the current one to detect landing
	/// and take-off.
	/// </summary>
	bool m_wasOnGround;

	public bool IsHovering { get { return m_lastSurfaceEffect != null && m_lastSurfaceEffect.IsHovering; } }

	/// <summary>
	/// Plays the current surface's jump sound on request; LateUpdate also plays it by itself when
	/// the actor leaves the ground.
	/// </summary>
	public void Jump()
	{
		if (m_lastSurfaceEffect != null)
		{
			PlaySound(m_lastSurfaceEffect.SurfaceConfig.jumpSound);
		}
	}

	public void SetBurnAmount(float burnPercent)
	{
		if (m_burnEffectsInstance)
		{
			m_burnEffectsInstance.SetBurnAmount(burnPercent);
		}
	}

	public void PlayImpactEffect(Vector3 normal)
	{
		if (m_lastSurfaceEffect != null && m_lastSurfaceEffect.SurfaceConfig.impactEffect)
		{
			Quaternion impactRotation = GeometryUtils.QuaternionFromUp(normal);
			// Spawned at the last ground contact point, turned so its up axis follows the given
			// normal.
			Pool.Spawn(m_lastSurfaceEffect.SurfaceConfig.impactEffect, m_actor.LastGroundContactPosition, impactRotation);
		}
	}

	// Normally this would be Update() but the animation system overrides some of these positions so we use LateUpdate()
	void LateUpdate()
	{
		// Update and move the static transforms
		RaycastHit2D hit = m_actor.LastGroundRaycastResult;

		if (m_blobShadowTransform)
		{
			// The shadow sits at the raycast hit point but keeps the actor's z.
			Vector3 blobShadowPosition = hit.point;
			blobShadowPosition.z = transform.position.z;
			m_blobShadowTransform.position = blobShadowPosition;
			m_blobShadowTransform.rotation = GeometryUtils.QuaternionFromUp(hit.normal);

			Color blobShadowColor = m_blobShadowInstance.color;
			// Fades with height: 5 m above ground gives an alpha of 1 - 5/20 = 0.75, and 20 m
			// gives 0; negative heights count as 0.
			blobShadowColor.a = 1.0f - (Mathf.Max(0.0f, m_actor.HeightAboveGround) / MaxBlobShadowDistance);
			m_blobShadowInstance.color = blobShadowColor;
		}

		// Get current effect
		CalculateSurfaceEffect();

		if (m_lastSurfaceEffect != null)
		{
			if (m_actor.OnGround)
			{
				// Places the move effects MinHeightAboveGround below the actor along the contact
				// normal.
				m_moveEffectsTransform.position = transform.position - (Vector3)(m_actor.MinHeightAboveGround * m_actor.LastGroundContactNormal);
				m_moveEffectsTransform.rotation = GeometryUtils.QuaternionFromUp(m_actor.LastGroundContactNormal);
				if (gameObject.activeInHierarchy) // NOTE: As these are one frame late disabling the effect will cause the particles to not stop
				{
					m_lastSurfaceEffect.IsMovingOnSurface = true;
				}
				//when we land, we are playing land jump sound
				if (!m_wasOnGround)
				{
					//update last land time
					if ((Time.time - m_lastLandTime) > MinTimeBetweenLands &&
						 m_actor.LastGroundContactNormalSpeed >= LandSoundMinContactNormalSpeed)
					{
						if (m_lastSurfaceEffect.SurfaceConfig.landSounds.Length > 0)
						{
							// Example: a contact speed of 20 gives (20 - 3) / 40 = 0.425; a speed
							// of 10 gives 0.175, which the next line raises to the 0.4 floor.
							float volume = Mathf.Clamp01((m_actor.LastGroundContactNormalSpeed - LandSoundMinContactNormalSpeed) / LandSoundLoudestContactNormalSpeed);
							volume = Mathf.Clamp(volume, LandSoundQuietestVolume, 1.0f);
							PlaySound(m_lastSurfaceEffect.SurfaceConfig.landSounds[Random.Range(0, m_lastSurfaceEffect.SurfaceConfig.landSounds.Length)], volume);
						}

						// The throttle timestamp is set even when the surface has no land sounds.
						m_lastLandTime = Time.time;
					}
				}

			}
			else
			{
				// In the air there is no contact normal, so the effects hang below the actor along
				// its own up axis and follow its rotation.
				m_moveEffectsTransform.position = transform.position - m_actor.MinHeightAboveGround * transform.up;
				m_moveEffectsTransform.rotation = transform.rotation;
				m_lastSurfaceEffect.IsMovingOnSurface = false;
				// Take-off edge: fires on the frame the actor leaves the ground, at most once per
				// MinTimeBetweenJumps.
				if (m_wasOnGround && (Time.time - m_lastJumpTime) > MinTimeBetweenJumps)
				{
					PlaySound(m_lastSurfaceEffect.SurfaceConfig.jumpSound, 1.0f);
					m_lastJumpTime = Time.time;
				}
			}

			m_lastSurfaceEffect.HeightAboveGround = m_actor.HeightAboveGround;

			// Height and hover pose are only updated while a surface instance is selected; with
			// none they keep their last values.
			m_hoverEffectsTransform.position = hit.point;
			m_hoverEffectsTransform.rotation = GeometryUtils.QuaternionFromUp(hit.normal);
		}

		// Must come after the landing and take-off checks above, which compare against the
		// previous frame's value.
		m_wasOnGround = m_actor.OnGround;

		// Update particle/audio positions and states
		for (int i = 0; i < m_surfaceEffectInstances.Count; ++i)
		{
			SurfaceEffectInstance surfaceEffectInstance = m_surfaceEffectInstances[i];
			// Every instance is stepped, including ones that are not the current surface.
			surfaceEffectInstance.UpdateEffects(Time.deltaTime);
		}

		// Update effects that don't have surface effect overrides
		if (groundCameraShake)
		{
			groundCameraShake.enabled = m_actor.OnGround;
		}
        
		if (m_moveTrailInstance)
		{
			// Ensure we don't see a visible line trail from when the move trail gets re-enabled
			// when we become grounded again - need to clear it manually.
			if (m_actor.OnGround)
			{
				if (!m_moveTrailInstance.gameObject.activeSelf)
				{
					// The trail was hidden after a full fade, so it returns at full width and the
					// timer is reset so the next airborne spell fades from the start.
					m_moveTrailInstance.StartWidth = moveTrail.startWidth;
					m_moveTrailInstance.gameObject.SetActive(true);
					m_trailDisableTimer = MoveTrailHideDuration;
				}
				else if (m_trailDisableTimer < MoveTrailHideDuration)
				{
					m_moveTrailInstance.StartWidth = moveTrail.startWidth;

					// We're re-enabled so clear old line data, maintaining timer though
					m_moveTrailInstance.Clear();
					m_trailDisableTimer = MoveTrailHideDuration;
				}
			}
		    else
			{
				// Line trail will not interpolate the 0.0 width so manually change
				// the line width based on the last trail disable timer. Otherwise
				// width will set to 0.0 last frame immediately before be removed,
				// which is more noticeable
				if (m_trailDisableTimer > 0.0f)
				{
					// Reduce width of line proportional to count then disable
					m_trailDisableTimer -= Time.deltaTime;
					if (m_trailDisableTimer <= 0.0f)
					{
						// Once the fade ends the trail is hidden; the timer then stays at or below
						// zero until the actor lands.
						m_moveTrailInstance.gameObject.SetActive(false);
					}
					else
					{
						// Example: with 0.125 s of the 0.25 s left, the trail is half its prefab
						// start width.
						m_moveTrailInstance.StartWidth = moveTrail.startWidth * (m_trailDisableTimer / MoveTrailHideDuration);
					}
				}
			}
		}
	}

	public void CalculateSurfaceEffect()
	{
		// Falls back to the current surface's material, so if neither the ground contact nor the
		// raycast supplies one, the selection stays the same.
		PhysicsMaterial2D surfaceMaterial = m_lastSurfaceEffect != null ? m_lastSurfaceEffect.SurfaceConfig.material : null;
		if (m_actor.OnGround)
		{
			surfaceMaterial = m_actor.LastGroundContactMaterial;
		}
		else
		{
			// In the air the material comes from the ground raycast's collider, so effects can
			// follow the surface below the actor.
			Collider2D hitCollider = m_actor.LastGroundRaycastResult.collider;
			if (hitCollider)
			{
				surfaceMaterial = hitCollider.sharedMaterial;
			}
		}

		SurfaceEffectInstance surfaceEffectInstance = null;
		// The first matching instance wins; with no match the result is null and the previous
		// instance is deactivated below.
		for (int i = 0; i < m_surfaceEffectInstances.Count; ++i)
		{
			SurfaceEffectInstance curSurfaceEffectInstance = m_surfaceEffectInstances[i];
			if (curSurfaceEffectInstance.SurfaceConfig.material == surfaceMaterial)
			{
				surfaceEffectInstance = curSurfaceEffectInstance;
				break;
			}
		}

		// Deactivates only on a change of instance, so staying on one surface keeps its effects
		// running.
		if (m_lastSurfaceEffect != null && m_lastSurfaceEffect != surfaceEffectInstance)
		{
			m_lastSurfaceEffect.Deactivate();
		}

		m_lastSurfaceEffect = surfaceEffectInstance;
	}

	void PlaySound(Sound sound, float volume = 1.0f)
	{
		if (sound && sound.clip)
		{
			m_audio.PlayOneShot(sound.clip, volume);
		}
	}

	void OnStopSFX()
	{
		// Stops everything on the shared source, then lets the current surface instance stop its
		// own audio.
		m_audio.Stop();

		if (m_lastSurfaceEffect != null)
		{
			m_lastSurfaceEffect.OnStopSFX();
		}
	}

	void OnFootstep(FootstepType footstepType)
	{
		if (m_lastSurfaceEffect != null && m_actor.OnGround)
		{
			SurfaceEffect.FootstepSoundConfig[] footstepConfigs = m_lastSurfaceEffect.SurfaceConfig.footstepSounds;
			if (footstepConfigs != null)
			{
				for (int i = 0; i < footstepConfigs.Length; ++i)
				{
					// footstepType is tested bitwise; the first config sharing any bit wins, and
					// the search stops there even if that config's sound list is empty.
					if ((footstepType & footstepConfigs[i].footstepType) != 0)
					{
						if (footstepConfigs[i].sounds.Length > 0)
						{
							PlaySound(footstepConfigs[i].sounds[Random.Range(0, footstepConfigs[i].sounds.Length)], footstepVolume);
						}
						break;
					}
				}
			}
		}
	}

	void OnLocationPreOriginChanged()
	{
		foreach (SurfaceEffectInstance surfaceEffectInstance in m_surfaceEffectInstances)
		{
			// Clears effects on every instance and drops the selection; the next LateUpdate picks
			// the surface again.
			surfaceEffectInstance.Clear();
		}
		m_lastSurfaceEffect = null;
	}

	void Awake()
	{
		m_actor = GetComponent<Actor>();

		m_moveEffectsTransform = TransformUtils.CreateChild("ActorEffects-Move", transform);
		m_hoverEffectsTransform = TransformUtils.CreateChild("ActorEffects-Hover", transform);

		if (moveTrail)
		{
			// The trail hangs off moveTrailNode when one is set, otherwise the move effects child,
			// and starts hidden until the actor is grounded.
			m_moveTrailInstance = TransformUtils.Instantiate(moveTrail, moveTrailNode ? moveTrailNode : m_moveEffectsTransform, true, false);
			m_moveTrailInstance.transform.localPosition = moveTrailOffset;
			m_moveTrailInstance.gameObject.SetActive(false);
		}

		if (blobShadow)
		{
			m_blobShadowTransform = TransformUtils.CreateChild("BlobShadow", transform);
			m_blobShadowInstance = TransformUtils.Instantiate(blobShadow, m_blobShadowTransform);
		}

		// The source is created before the surface instances, which all receive it in Initialise.
		m_audio = audioSourceSettings.CreateSource(m_moveEffectsTransform.gameObject);

		if (surfaceEffectSet)
		{
			foreach (SurfaceEffect surfaceEffect in surfaceEffectSet.list)
			{
				SurfaceEffectInstance surfaceEffectInstance = new SurfaceEffectInstance();
				surfaceEffectInstance.Initialise(surfaceEffect, m_audio, m_moveEffectsTransform, m_hoverEffectsTransform);
				m_surfaceEffectInstances.Add(surfaceEffectInstance);
			}
		}

		if (burnEffectsPrefab)
		{
			m_burnEffectsInstance = TransformUtils.Instantiate(burnEffectsPrefab, transform);
		}
	}

	void OnEnable()
	{
		// With zero times, the first land and jump sounds are allowed once Time.time passes half a
		// second.
		m_lastLandTime = 0.0f;
		m_lastJumpTime = 0.0f;
		// Starting as not grounded makes the first grounded LateUpdate count as a landing.
		m_wasOnGround = false;

		m_lastSurfaceEffect = null;

		if (m_burnEffectsInstance)
		{
			m_burnEffectsInstance.SetBurnAmount(0.0f);
		}

		if (groundCameraShake)
		{
			groundCameraShake.enabled = false;
		}

		if (m_actor.model && m_actor.model.Mesh && m_actor.model.Mesh.AnimEventHandler)
		{
			m_actor.model.Mesh.AnimEventHandler.Footstepped += OnFootstep;
		}
		SoundManager.StopSFX += OnStopSFX;

		Location.PreOriginChanged += OnLocationPreOriginChanged;
	}

	void OnDisable()
	{
		if (m_lastSurfaceEffect != null)
		{
			m_lastSurfaceEffect.Deactivate();
			m_lastSurfaceEffect = null;
		}

		// The Unity object checks make this a no-op when the actor, model or handler is missing.
		if (m_actor && m_actor.model && m_actor.model.Mesh && m_actor.model.Mesh.AnimEventHandler)
		{
			m_actor.model.Mesh.AnimEventHandler.Footstepped -= OnFootstep;
		}
		SoundManager.StopSFX -= OnStopSFX;

		Location.PreOriginChanged -= OnLocationPreOriginChanged;
	}
}
