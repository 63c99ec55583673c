/*
 * Stretches an arc effect from this object to a target actor and makes the target heavier while
 * attached, through a gravity-scale multiply callback. Setting Target unhooks the old target and
 * hooks the new one, raising the static zap events when either is a player. FadeOut hides the arc
 * and eases the gravity boost back to normal, and IsReadyToDespawn tells the owner when it may
 * remove the arc. Disabling always detaches the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXElectricityArc : MonoBehaviour
{
	public delegate void PlayerZapDelegate(Player player, ElectricityTrigger trigger);

	public float baseLength = 8f;

	public Transform root;

	public ParticleSystemRenderer electricityRenderer;

	public float targetRadiusOffset = 0.5f;

	public float gravityMultiplier = 2f;

	public List<ParticleSystem> otherParticles;

	public float fadeOutDuration = 1f;

	public GameObject fadeOutEffectPrefab;

	private Actor m_target;

	private float m_rootDistanceOffset;

	private bool m_isFadingOut;

	private float m_fadeOutStartTime;

	public static PlayerZapDelegate PlayerZapBegin;

	public static PlayerZapDelegate PlayerZapEnd;

	public ElectricityTrigger ElecTrigger { get; set; }

	public Actor Target
	{
		get
		{
			return m_target;
		}
		set
		{
			// The old target's callback must be removed before reassignment, or that target would
			// keep the gravity boost.
			if ((bool)m_target)
			{
				m_target.basePhysics.gravityScale.multiplyCallback -= MultiplyGravity;
				if (PlayerZapEnd != null)
				{
					Player component = m_target.GetComponent<Player>();
					if ((bool)component)
					{
						PlayerZapEnd(component, ElecTrigger);
					}
				}
			}
			m_target = value;
			if ((bool)m_target)
			{
				m_target.basePhysics.gravityScale.multiplyCallback += MultiplyGravity;
				// Attaching a target restarts emission, which cancels any fade in progress.
				Refresh();
				if (PlayerZapBegin != null)
				{
					Player component2 = m_target.GetComponent<Player>();
					if ((bool)component2)
					{
						PlayerZapBegin(component2, ElecTrigger);
					}
				}
			}
		}
	}

	public float RootDistanceOffset
	{
		get
		{
			return m_rootDistanceOffset;
		}
		set
		{
			m_rootDistanceOffset = value;
			root.localPosition = new Vector3(0f, 0f, value);
		}
	}

	public void Refresh()
	{
		m_isFadingOut = false;
		electricityRenderer.enabled = true;
		otherParticles.ForEach(delegate(ParticleSystem p)
		{
			p.enableEmission = true;
		});
	}

	public void FadeOut()
	{
		if (!m_isFadingOut)
		{
			m_isFadingOut = true;
			m_fadeOutStartTime = Time.time;
			electricityRenderer.enabled = false;
			otherParticles.ForEach(delegate(ParticleSystem p)
			{
				p.enableEmission = false;
			});
			if ((bool)fadeOutEffectPrefab && (bool)m_target)
			{
				Pool.Spawn(fadeOutEffectPrefab, m_target.transform.position, m_target.transform.rotation);
			}
		}
	}

	public bool IsReadyToDespawn()
	{
		// The arc is ready once the target is gone or inactive, or once a fade has run its full
		// duration.
		return !m_target || !m_target.gameObject.activeInHierarchy || (m_isFadingOut && Time.time - m_fadeOutStartTime >= fadeOutDuration);
	}

	private void MultiplyGravity(ref float value)
	{
		if (m_isFadingOut)
		{
			// During a fade the factor eases from gravityMultiplier to 1: with a multiplier of 2
			// and a 1 s fade, half a second in gives 1.5.
			value *= Mathf.Lerp(gravityMultiplier, 1f, Mathf.Min(1f, (Time.time - m_fadeOutStartTime) / fadeOutDuration));
		}
		else
		{
			value *= gravityMultiplier;
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		Target = null;
		ElecTrigger = null;
	}

	private void LateUpdate()
	{
		if ((bool)m_target)
		{
			Vector3 vector = m_target.transform.position - base.transform.position;
			float magnitude = vector.magnitude;
			vector *= 1f / magnitude;
			magnitude -= RootDistanceOffset;
			magnitude -= targetRadiusOffset;
			base.transform.LookAt(m_target.transform, Vector3.up);
			// The root scales by the remaining gap over baseLength, so a 4-unit gap with
			// baseLength 8 halves it.
			root.localScale = Vector3.one * (magnitude / baseLength);
			electricityRenderer.lengthScale = magnitude;
		}
	}
}
