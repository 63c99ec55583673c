/*
 * Scores getting away from the threat. When the threat comes within closeDistance of the local
 * player and the player then pulls away beyond escapeDistance, the escape scores. A player inside
 * the threat that cannot die by it (and is not dead already) rides the avalanche instead:
 * RideAvalanche is raised once each time it is carried in.
 */
using System;
using UnityEngine;

public class Stunt_NarrowEscape : Stunt
{
	public static Action<Player> RideAvalanche;

	public float closeDistance = 10f;
	public float escapeDistance = 30f;
	public string description = "Narrow escape!";
	public int score = 500;

	private bool m_isClose;
	private bool m_isRiding;

	private void FixedUpdate()
	{
		Player player = Player.Instance;
		if (!player || !Threat.Instance || player.IsDisabling || player is Player_Dead)
		{
			return;
		}
		Vector3 position = player.transform.position;
		bool inside = Threat.Instance.Contains(position);
		if (inside && !player.CanDieByAvalanche())
		{
			if (!m_isRiding && RideAvalanche != null)
			{
				RideAvalanche(player);
			}
			m_isRiding = true;
			m_isClose = false;
			return;
		}
		m_isRiding = false;
		float distance = Threat.Instance.GetDistanceToPoint(position);
		if (distance <= closeDistance)
		{
			m_isClose = true;
		}
		else if (m_isClose && distance >= escapeDistance)
		{
			m_isClose = false;
			Manager.AddScore(score, description);
		}
	}

	public override void OnReset()
	{
		m_isClose = false;
		m_isRiding = false;
	}

	protected override void OnEnable()
	{
		OnReset();
	}

	protected override void OnDisable()
	{
		OnReset();
	}
}
