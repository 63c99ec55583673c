/*
 * Stuck head first in the ground after a crash, on the material it hit. The combo always breaks.
 * Taps (presses of lift input) dig the player out: after tapsToRecover taps, or after
 * autoRecoverTime, it pops out as the recover prefab (the mission's default player when none is
 * set) with a kick upward.
 */
using UnityEngine;

public class Player_Piledrive : Player
{
	public int tapsToRecover = 4;
	public float autoRecoverTime = 5f;
	public Vector2 recoverVelocity = new Vector2(10f, 10f);
	public Player recoverPrefab;

	private PhysicsMaterial2D m_piledriveMaterial;
	private float m_time;
	private int m_taps;

	public PhysicsMaterial2D PiledriveMaterial { get { return m_piledriveMaterial; } set { m_piledriveMaterial = value; } }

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
				SendVOEvent(VOEvent.PiledriveTap, null);
			}
			base.LiftInput = value;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_time = 0f;
		m_taps = 0;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (IsDisabling)
		{
			return;
		}
		m_time += Time.deltaTime;
		if (m_taps >= tapsToRecover || m_time >= autoRecoverTime)
		{
			SendVOEvent(VOEvent.PiledriveRecover, null);
			Player prefab = recoverPrefab ? recoverPrefab : Mission.Instance.GetDefaultPlayerPrefab();
			PlayerManager.ReplacePlayer(this, prefab, transform.position, Quaternion.identity, recoverVelocity, FlamePowerup.Level.None);
		}
	}
}
