/*
 * Hides a target object, with an optional effect, once a player of an allowed category enters this
 * trigger, and raises Triggered with the current player. The physics callback only sets a flag.
 * FixedUpdate acts on it once per enable, and OnEnable shows the target again.
 */
using UnityEngine;
using System;

public class DestroyTrigger : MonoBehaviour
{
	public string category = "tower";
	
	public string[] allowedPlayerCategories;
	
	public GameObject destroyEffectPrefab;
	public Transform target;
	
	bool m_triggered;
	bool m_handled;
	
	public delegate void TriggeredDelegate(Player player, DestroyTrigger destroyTrigger);
	public static TriggeredDelegate Triggered;

	void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();
		if (player && allowedPlayerCategories.Contains(player.Category) ) {
			m_triggered = true;
		}
	}
	
	void OnEnable()
	{
		m_triggered = false;
		m_handled = false;
		target.gameObject.SetActive(true);
	}
	
	void FixedUpdate()
	{
		if (m_triggered && !m_handled) {
			if (destroyEffectPrefab) {
				Pool.Spawn(destroyEffectPrefab, target.position, target.rotation);
			}
			target.gameObject.SetActive(false);
			
			if (Triggered != null && Player.Instance != null) {
				Triggered(Player.Instance, this);
			}
			m_handled = true;
		}
	}
}
