/*
 * A one-shot scenery effect set off by the player: the first player to enter the trigger runs
 * OnTriggered (which spawns the effect) and raises OnPlayerTriggerEffect with this trigger's
 * effectCategory. Enabling the object re-arms it.
 */
using System;
using UnityEngine;

public class EffectTrigger : MonoBehaviour
{
	public static Action<Player, EffectTrigger> OnPlayerTriggerEffect;

	public string effectCategory;
	public GameObject effect;

	private bool m_isTriggered;

	public bool IsTriggered { get { return m_isTriggered; } }

	protected virtual void OnTriggered()
	{
		if (effect)
		{
			Pool.Spawn(effect, transform.position, transform.rotation);
		}
	}

	protected virtual void OnEnable()
	{
		m_isTriggered = false;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (m_isTriggered)
		{
			return;
		}
		Player player = collider.GetComponent<Player>();
		if (player)
		{
			m_isTriggered = true;
			OnTriggered();
			if (OnPlayerTriggerEffect != null)
			{
				OnPlayerTriggerEffect(player, this);
			}
		}
	}
}
