/*
 * An NPC the player meets on the slope, such as an animal. A player that touches it mounts it when
 * the NPC can be ridden and the player can mount now; otherwise an NPC that knocks players over
 * tumbles the player (Tumbled). A player that gets past it without either (by jumping over it, or
 * untouchable) raises Passed, and BypassedMount when it could have been ridden.
 */
using System;
using UnityEngine;

public class InteractionTrigger : PlayerTrigger
{
	[Serializable]
	public class MountConfig
	{
		public Player prefab;
		public bool instantMount;
		public bool startIgnited;
		public bool destroyOnMount = true;
	}

	public static Action<InteractionTrigger, Player> Passed;
	public static Action<InteractionTrigger, Player> Tumbled;

	public string category;
	public MountConfig mountConfig = new MountConfig();
	public bool knockOverPlayer;

	private bool m_isDone;

	protected override void OnPlayerTrigger(Player player)
	{
		if (m_isDone)
		{
			return;
		}
		if (mountConfig.prefab && player.CanMount(this, false))
		{
			player.Mount(mountConfig.prefab, player.transform.position, player.transform.rotation, mountConfig.startIgnited, Vector2.zero, GetComponent<Actor>(), true);
			if (mountConfig.destroyOnMount)
			{
				Pool.Despawn(gameObject);
			}
			else
			{
				gameObject.SetActive(false);
			}
			return;
		}
		if (knockOverPlayer && player.TakeDamage(Player.DamageFlags.None))
		{
			m_isDone = true;
			player.SendVOEvent(VOEvent.KnockOver, null);
			if (Tumbled != null)
			{
				Tumbled(this, player);
			}
			return;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_isDone = false;
	}

	private void FixedUpdate()
	{
		Player player = Player.Instance;
		if (m_isDone || !player || player.IsDisabling || player.transform.position.x <= transform.position.x)
		{
			return;
		}
		m_isDone = true;
		if (Passed != null)
		{
			Passed(this, player);
		}
		if (mountConfig.prefab && Player.BypassedMount != null)
		{
			Player.BypassedMount(player, this);
		}
	}
}
