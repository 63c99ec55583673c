/*
 * Tumbling after a crash. The combo always breaks. Each tap (a press of lift input) counts, and
 * once tapsToRecover taps are in and minTumbleTime has passed, or after autoRecoverTime, the
 * player gets back up as the recover prefab (the mission's default player when none is set).
 */
using UnityEngine;

public class Player_Tumble : Player
{
	public int tapsToRecover = 3;
	public float minTumbleTime = 0.5f;
	public float autoRecoverTime = 4f;
	public Player recoverPrefab;

	private float m_tumbleTime;
	private int m_taps;

	public bool IsTumbling { get { return !IsDisabling; } }

	public override bool AlwaysBreakCombo { get { return true; } }

	public override float LiftInput
	{
		get
		{
			return base.LiftInput;
		}
		set
		{
			if (value > 0f && base.LiftInput <= 0f && !IsDisabling)
			{
				m_taps++;
				SendVOEvent(VOEvent.TumbleTap, null);
			}
			base.LiftInput = value;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_tumbleTime = 0f;
		m_taps = 0;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (IsDisabling)
		{
			return;
		}
		m_tumbleTime += Time.deltaTime;
		if ((m_taps >= tapsToRecover && m_tumbleTime >= minTumbleTime) || m_tumbleTime >= autoRecoverTime)
		{
			SendVOEvent(VOEvent.TumbleRecover, null);
			Player prefab = recoverPrefab ? recoverPrefab : Mission.Instance.GetDefaultPlayerPrefab();
			PlayerManager.ReplacePlayer(this, prefab, transform.position, GeometryUtils.QuaternionFromUp(Actor.LastGroundContactNormal), Actor.Velocity, FlamePowerup.Level.None);
		}
	}
}
