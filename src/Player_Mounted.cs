/*
 * Riding an animal or a vehicle. After the auto-dismount delay the mount tires: it warns first
 * (MountWillDetach and the warning voice line), then throws the rider off, swapping in the
 * dismount prefab (the mission's default player when none is set) with a kick, leaving the
 * riderless mount behind, and raising Player.Dismounted. A delay of zero or less never dismounts.
 */
using System;
using UnityEngine;

public class Player_Mounted : Player
{
	[Serializable]
	public class AutoDismountSettings
	{
		public float delay = 0f;
		public float warnTime = 1.5f;
		public Vector2 dismountVelocity = new Vector2(0f, 10f);
		public Player dismountPrefab;
		public GameObject riderlessPrefab;
	}

	public static Action<Player_Mounted> MountWillDetach;

	public AutoDismountSettings autoDismountSettings = new AutoDismountSettings();

	private float m_mountedTime;
	private bool m_hasWarned;

	private void Dismount()
	{
		Player prefab = autoDismountSettings.dismountPrefab ? autoDismountSettings.dismountPrefab : Mission.Instance.GetDefaultPlayerPrefab();
		SendVOEvent(VOEvent.AutoDismount, null);
		if (autoDismountSettings.riderlessPrefab)
		{
			Pool.Spawn(autoDismountSettings.riderlessPrefab, transform.position, transform.rotation);
		}
		Player player = PlayerManager.ReplacePlayer(this, prefab, transform.position, transform.rotation, Actor.Velocity + autoDismountSettings.dismountVelocity, IgnitionLevel);
		if (Dismounted != null)
		{
			Dismounted(this, player);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_mountedTime = Time.time;
		m_hasWarned = false;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (IsDisabling || autoDismountSettings.delay <= 0f)
		{
			return;
		}
		float elapsed = Time.time - m_mountedTime;
		if (!m_hasWarned && elapsed >= autoDismountSettings.delay - autoDismountSettings.warnTime)
		{
			m_hasWarned = true;
			SendVOEvent(VOEvent.DismountWarning, null);
			if (MountWillDetach != null)
			{
				MountWillDetach(this);
			}
		}
		if (elapsed >= autoDismountSettings.delay)
		{
			Dismount();
		}
	}
}
