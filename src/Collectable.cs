/*
 * Something the player picks up by touching its trigger: a coin, a token, points, a powerup. The
 * pick-up runs the subclass's OnCollect, raises OnPlayerCollect, plays the collect effect and
 * sound and hides the collectable until it is spawned again. A magnet makes it fly to the player
 * and get collected on arrival.
 */
using System;
using UnityEngine;

public class Collectable : MonoBehaviour
{
	public static Action<Player, Collectable> OnPlayerCollect;

	public string category;
	public bool affectedByMagnet = true;
	public float attractSpeed = 60f;
	public float collectRadius = 1f;
	public GameObject collectEffect;
	public Sound collectSound;

	private bool m_isAttracted;
	private bool m_isCollected;

	public virtual bool CanSpawn
	{
		get
		{
			return true;
		}
	}

	public bool IsCollected { get { return m_isCollected; } }

	public void AttractToPlayer()
	{
		m_isAttracted = true;
	}

	protected virtual void OnCollect(Player player)
	{
	}

	private void Collect(Player player)
	{
		if (m_isCollected)
		{
			return;
		}
		m_isCollected = true;
		OnCollect(player);
		if (OnPlayerCollect != null)
		{
			OnPlayerCollect(player, this);
		}
		if (collectEffect)
		{
			Pool.Spawn(collectEffect, transform.position, transform.rotation);
		}
		if (collectSound)
		{
			SoundManager.Instance.PlaySound(collectSound, SoundGroup.World);
		}
		gameObject.SetActive(false);
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();
		if (player && !player.IsDisabling)
		{
			Collect(player);
		}
	}

	private void OnEnable()
	{
		m_isAttracted = false;
		m_isCollected = false;
	}

	private void Update()
	{
		if (!m_isAttracted || !Player.Instance)
		{
			return;
		}
		Vector3 target = Player.Instance.transform.position;
		transform.position = Vector3.MoveTowards(transform.position, target, attractSpeed * Time.deltaTime);
		if (Vector3.Distance(transform.position, target) <= collectRadius)
		{
			Collect(Player.Instance);
		}
	}
}
