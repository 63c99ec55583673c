/*
 * Scores a long glide. While the local player's skier is gliding the time adds up; once it reaches
 * glideTime the player is ignited at ignitionLevel, the glide scores, and Ignited is raised. The
 * time starts again after each ignition and whenever the glide stops.
 */
using System;
using UnityEngine;

public class Stunt_Glide : Stunt
{
	public static Action<Player, FlamePowerup.Level> Ignited;

	public float glideTime = 2f;
	public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Yellow;
	public string description = "Glide!";
	public int score = 200;

	private float m_glideTimer;

	private void FixedUpdate()
	{
		Player player = Player.Instance;
		Actor_Skier skier = player ? player.Actor as Actor_Skier : null;
		if (!skier || !skier.IsGliding)
		{
			m_glideTimer = 0f;
			return;
		}
		m_glideTimer += Time.deltaTime;
		if (m_glideTimer >= glideTime)
		{
			m_glideTimer = 0f;
			bool ignited = player.Ignite(ignitionLevel);
			Manager.AddScore(score, description, 1, ignited);
			if (ignited && Ignited != null)
			{
				Ignited(player, player.IgnitionLevel);
			}
		}
	}

	public override void OnReset()
	{
		m_glideTimer = 0f;
	}

	protected override void OnEnable()
	{
		m_glideTimer = 0f;
	}

	protected override void OnDisable()
	{
		m_glideTimer = 0f;
	}
}
