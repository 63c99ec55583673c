/*
 * Scores landing on a line (a rope, a cable): the first ground contact with a collision handler
 * whose category is one of lineCategories scores once and raises OnLineSlide; the same line does
 * not score again until the player has left the ground.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stunt_LineSlide : Stunt
{
	public static Action<Player, CollisionHandler> OnLineSlide;

	public List<string> lineCategories = new List<string>();
	public string description = "Line slide!";
	public int score = 150;

	private CollisionHandler m_currentLine;

	private void OnPlayerContact(Player player, Actor.ContactInfo contactInfo)
	{
		CollisionHandler handler = contactInfo.collisionHandler;
		if (!contactInfo.isGroundContact || !handler || handler == m_currentLine || !lineCategories.Contains(handler.category))
		{
			return;
		}
		m_currentLine = handler;
		Manager.AddScore(score, description);
		if (OnLineSlide != null)
		{
			OnLineSlide(player, handler);
		}
	}

	private void OnLeftGround(Player player)
	{
		m_currentLine = null;
	}

	public override void OnReset()
	{
		m_currentLine = null;
	}

	protected override void OnEnable()
	{
		Player.Collided += OnPlayerContact;
		Player.LeftGround += OnLeftGround;
	}

	protected override void OnDisable()
	{
		Player.Collided -= OnPlayerContact;
		Player.LeftGround -= OnLeftGround;
	}
}
