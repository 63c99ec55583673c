/*
 * Counts successful tricks that match a player category, a direction mask and the required
 * attachments, grouped in chains of consecutiveCount tricks. Each matching trick raises a
 * consecutive counter, and LeftGround clears that counter, so a chain must be finished between two
 * takeoffs. When the chain reaches its length, the whole chain is added to the count. The ratio
 * and description properties mix chain progress into the base values.
 */
using System;
using UnityEngine;
public class Challenge_Trick : Challenge_Count
{
	[Serializable]
	public class TrickRequirements
	{
		public string playerCategory;

		public string[] attachmentCategories;

		public Player.TrickDirectionMask directionMask = Player.TrickDirectionMask.Any;

		public int consecutiveCount = 1;
	}

	public TrickRequirements trickRequirements;

	private int m_consecutiveCount;

	private int m_bestConsecutiveCount;

	public override float CompletionRatio
	{
		get
		{
			// While the base count is at most one, partial chain progress can show; for example, 2
			// of 3 chained tricks gives 0.67 if that exceeds the base ratio.
			if (Count <= 1)
			{
				return Mathf.Max(base.CompletionRatio, (float)m_consecutiveCount / (float)trickRequirements.consecutiveCount);
			}
			return base.CompletionRatio;
		}
	}

	public override float BestCompletionRatio
	{
		get
		{
			if (Count <= 1)
			{
				return Mathf.Max(base.BestCompletionRatio, (float)m_bestConsecutiveCount / (float)trickRequirements.consecutiveCount);
			}
			return base.BestCompletionRatio;
		}
	}

	public override string Description
	{
		get
		{
			if (trickRequirements.consecutiveCount > 1)
			{
				return GUIUtils.GetTermTranslation(description, trickRequirements.consecutiveCount);
			}
			return base.Description;
		}
	}

	private bool HasRequiredAttachments(Player player)
	{
		for (int i = 0; i < trickRequirements.attachmentCategories.Length; i++)
		{
			if (!CheckAttachmentCategory(player, trickRequirements.attachmentCategories[i]))
			{
				return false;
			}
		}
		return true;
	}

	private void OnPlayerTakeoff(Player player)
	{
		m_consecutiveCount = 0;
	}

	private void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
	{
		if (!success)
		{
			return;
		}
		if (!string.IsNullOrEmpty(trickRequirements.playerCategory))
		{
			if (trickRequirements.playerCategory != player.Category)
			{
				return;
			}
		}
		// directionMask is a bit set indexed by the trick direction's integer value; a direction
		// of 2 needs bit 4 set to pass.
		if (((int)trickRequirements.directionMask & (1 << (int)trick.direction)) == 0)
		{
			return;
		}
		if (!HasRequiredAttachments(player))
		{
			return;
		}
		m_consecutiveCount++;
		m_bestConsecutiveCount = Mathf.Max(m_bestConsecutiveCount, m_consecutiveCount);
		if (m_consecutiveCount >= trickRequirements.consecutiveCount)
		{
			// Adds the chain length rather than one, then clears both counters so the next chain
			// starts fresh.
			IncrementCount(m_consecutiveCount);
			m_consecutiveCount = 0;
			m_bestConsecutiveCount = 0;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_consecutiveCount = 0;
		m_bestConsecutiveCount = 0;
		Player.LeftGround += OnPlayerTakeoff;
		Player.TrickFinished += OnPlayerTrickFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.LeftGround -= OnPlayerTakeoff;
		Player.TrickFinished -= OnPlayerTrickFinished;
	}
}
