/*
 * A challenge completed by counting events in one run up to countRequirements.count. The best
 * count reached is kept in the save game under the challenge's name.
 */
using System;
using UnityEngine;

public class Challenge_Count : Challenge
{
	[Serializable]
	public class CountRequirements
	{
		public int count = 1;
	}

	public CountRequirements countRequirements = new CountRequirements();

	private int m_count;
	private int m_bestCount;

	public int Count
	{
		get { return m_count; }
	}

	public override string Description
	{
		get
		{
			string text = base.Description;
			if(!string.IsNullOrEmpty(text) && text.Contains("{0}"))
			{
				return string.Format(text, countRequirements.count);
			}
			return text;
		}
	}

	public override bool IsComplete
	{
		get { return SaveGameManager.GetChallengeValue(name) >= countRequirements.count; }
	}

	public override float CompletionRatio
	{
		get { return Mathf.Clamp01((float)m_count / (float)countRequirements.count); }
	}

	public override float BestCompletionRatio
	{
		get { return Mathf.Clamp01((float)Mathf.Max(m_count, m_bestCount) / (float)countRequirements.count); }
	}

	/// <summary>
	/// Adds to this run's count, saves the best, tells the mission and completes at the target.
	/// </summary>
	protected void IncrementCount(int amount)
	{
		m_count += amount;
		m_bestCount = Mathf.Max(m_bestCount, Mathf.Min(m_count, countRequirements.count));
		Save();
		NotifyIncrement();

		if(m_count >= countRequirements.count)
		{
			Complete();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_count = 0;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnComplete()
	{
		m_count = Mathf.Max(m_count, countRequirements.count);
		m_bestCount = countRequirements.count;
	}

	protected override void OnLoad()
	{
		m_bestCount = SaveGameManager.GetChallengeValue(name);
	}

	protected override void OnSave()
	{
		SaveGameManager.SetChallengeValue(name, Mathf.Max(m_bestCount, SaveGameManager.GetChallengeValue(name)));
	}
}
