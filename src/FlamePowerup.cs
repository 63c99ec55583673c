/*
 * The flame a player burns with after a boost, a trick chain or a powerup. Each level, in
 * ascending order, lasts its duration, raises the actor's speed cap and pushes it forward; when a
 * level runs out the flame drops to the level below, and after Yellow it goes out. Igniting never
 * lowers the level. The paoZhu hook may change the level asked for before it is applied.
 */
using System;
using UnityEngine;

public class FlamePowerup : MonoBehaviour
{
	public enum Level
	{
		None,
		Yellow,
		Red,
		Blue,
		SuperBlue
	}

	public delegate Level PaoZhuDelegate(Level minLevel);

	[Serializable]
	public class LevelSettings
	{
		public float duration = 3f;
		public float extraMaxSpeed = 10f;
		public float acceleration = 20f;
		public GameObject effect;
	}

	/// <summary>
	/// Asked for the level to apply whenever a player ignites.
	/// </summary>
	public static PaoZhuDelegate paoZhu;

	/// <summary>
	/// One entry a level from Yellow up.
	/// </summary>
	public LevelSettings[] levels = new LevelSettings[] { new LevelSettings(), new LevelSettings(), new LevelSettings(), new LevelSettings() };

	private Actor m_actor;
	private Level m_level;
	private float m_timer;

	public Level IgnitionLevel { get { return m_level; } }

	private LevelSettings CurrentSettings { get { return m_level == Level.None ? null : levels[Mathf.Min((int)m_level, levels.Length) - 1]; } }

	public bool CanIgniteToLevel(Level level)
	{
		return level != Level.None && level >= m_level;
	}

	public bool Ignite(Level minLevel)
	{
		if (paoZhu != null)
		{
			minLevel = paoZhu(minLevel);
		}
		if (minLevel == Level.None)
		{
			return false;
		}
		SetLevel(minLevel > m_level ? minLevel : m_level);
		return true;
	}

	public void Douse()
	{
		SetLevel(Level.None);
	}

	private void SetLevel(Level level)
	{
		if (CurrentSettings != null && CurrentSettings.effect)
		{
			CurrentSettings.effect.SetActive(false);
		}
		m_level = level;
		m_timer = CurrentSettings != null ? CurrentSettings.duration : 0f;
		if (CurrentSettings != null && CurrentSettings.effect)
		{
			CurrentSettings.effect.SetActive(true);
		}
	}

	private void ModifyMaxSpeed(ref float val)
	{
		if (CurrentSettings != null)
		{
			val += CurrentSettings.extraMaxSpeed;
		}
	}

	private void Awake()
	{
		m_actor = GetComponent<Actor>();
	}

	private void OnEnable()
	{
		SetLevel(Level.None);
		m_actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;
	}

	private void OnDisable()
	{
		m_actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;
	}

	private void FixedUpdate()
	{
		if (m_level == Level.None)
		{
			return;
		}
		m_actor.Velocity += (Vector2)transform.right * (CurrentSettings.acceleration * Time.deltaTime);
		m_timer -= Time.deltaTime;
		if (m_timer <= 0f)
		{
			SetLevel(m_level - 1);
		}
	}
}
