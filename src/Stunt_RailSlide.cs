/*
 * Scores rail grinds. A slide starts when the player lands on top of a collider that has a
 * collision handler. The slide looks up the line descriptor for that handler's category and the
 * player descriptor for the player's category. Each further contact on the same category adds the
 * 2D distance travelled. The slide is scored once, when a contact has no handler, the player
 * leaves the ground, takes damage, mounts or dismounts. Starting a slide always finishes the
 * previous one first, and finishing nulls both descriptors, so a slide can never score twice.
 */
using UnityEngine;
using System;

public class Stunt_RailSlide : Stunt
{
    [Serializable]
	public class PlayerDescriptor
    {
		public string playerCategory;
		public string description = "Grind!";
		public int baseScore = 100;
		public int scorePerMetre = 20;
	};

	[Serializable]
	public class LineDescriptor
	{
		public string lineCategory;
		public PlayerDescriptor[] playerDescriptors;
	};

	public LineDescriptor[] lineDescriptors;

	Vector2 m_lastPosition;
	float m_distance;
	LineDescriptor m_lineDescriptor;
	PlayerDescriptor m_playerDescriptor;

	/// <summary>
	/// Returns the first descriptor whose playerCategory equals the player's category, or null, in
	/// which case this player type earns nothing on the line.
	/// </summary>
	PlayerDescriptor LookupPlayerDescriptor(LineDescriptor lineDescriptor, Player player)
	{
		foreach (PlayerDescriptor playerDescriptor in lineDescriptor.playerDescriptors)
		{
			if (player.Category == playerDescriptor.playerCategory)
				return playerDescriptor;
		}

		return null;
	}

	void StartRailSlide(Player player, Vector3 collisionPosition, CollisionHandler collisionHandler)
	{
		FinishRailSlide();

		m_lastPosition = collisionPosition;
		m_distance = 0.0f;

		// If no line category matches, both descriptors stay null after FinishRailSlide, so
		// updates and finishing do nothing for this slide.
		foreach (LineDescriptor lineDescriptor in lineDescriptors)
		{
			if (lineDescriptor.lineCategory == collisionHandler.category)
			{
				m_lineDescriptor = lineDescriptor;
				m_playerDescriptor = LookupPlayerDescriptor(lineDescriptor, player);
				break;
			}
		}
	}

	void UpdateRailSlide(Vector2 collisionPosition)
	{
		// Distance only builds up while a player descriptor was found.
		if (m_playerDescriptor != null)
		{
			Vector2 diff = collisionPosition - m_lastPosition;
			m_distance += diff.magnitude;
			m_lastPosition = collisionPosition;
		}
	}

	void FinishRailSlide()
	{
		if (m_playerDescriptor != null)
		{
			// The score is the base plus the per-metre rate times the distance rounded up. For
			// example, base 100, 20 per metre and 3.2 m give 100 + 20 × 4 = 180. A zero-length
			// slide still earns the base score.
			Manager.AddScore(m_playerDescriptor.baseScore + m_playerDescriptor.scorePerMetre * Mathf.CeilToInt(m_distance), m_playerDescriptor.description, 1, false);
		}

		m_lineDescriptor = null;
		m_playerDescriptor = null;
	}

	void OnPlayerContact(Player player, Actor.ContactInfo contactInfo)
	{
		// Only count contacts where the player lands on a rail, not hits one from an angle.
		if (Vector3.Dot(contactInfo.normal, Vector3.up) <= 0.0f)
			return;

		// Contacts without a handler end the slide.
		if (contactInfo.collisionHandler)
		{
			// A category different from the current line counts as a new rail, so the old slide is
			// scored before the new one starts.
			if (m_lineDescriptor == null ||
				contactInfo.collisionHandler.category != m_lineDescriptor.lineCategory)
			{
				StartRailSlide(player, contactInfo.position, contactInfo.collisionHandler);
			}
			else
			{
				UpdateRailSlide(contactInfo.position);
			}
		}
		else
		{
			FinishRailSlide();
		}
	}

	void OnPlayerTakeoff(Player player)
	{
		FinishRailSlide();
	}

	void OnPlayerTakeDamage(Player previousPlayer, Player player)
	{
		FinishRailSlide();
	}

	/// <summary>
	/// Mounting ends the slide exactly as a dismount does.
	/// </summary>
	void OnPlayerMounted(Player previousPlayer, Player player, Actor sourceActor, bool wasDamageDone)
    {
		OnPlayerChangedMount(previousPlayer, player);
    }

	void OnPlayerChangedMount(Player previousPlayer, Player player)
	{
		FinishRailSlide();
	}

	protected override void OnEnable()
	{
		Player.Collided += OnPlayerContact;
		Player.LeftGround += OnPlayerTakeoff;
		Player.DamageTaken += OnPlayerTakeDamage;
		Player.Mounted += OnPlayerMounted;
		Player.Dismounted += OnPlayerChangedMount;
	}

	protected override void OnDisable()
	{
		Player.Collided -= OnPlayerContact;
		Player.LeftGround -= OnPlayerTakeoff;
		Player.DamageTaken -= OnPlayerTakeDamage;
		Player.Mounted -= OnPlayerMounted;
		Player.Dismounted -= OnPlayerChangedMount;
	}
};
