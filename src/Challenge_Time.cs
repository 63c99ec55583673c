/*
 * Base for challenges that accumulate seconds toward timeRequirements.time, which subclasses feed
 * through Increment and clear with ResetTime. The saved value is stored under the challenge's name
 * and is read back on load as the best time. In MultipleRuns mode it is also the starting point,
 * so progress carries across runs. IsComplete compares that saved value, not the in-memory timer,
 * against the target.
 */
using System;
using UnityEngine;
public class Challenge_Time : Challenge
{
	public enum PersistentMode
	{
		SingleRun,
		MultipleRuns
	}

	[Serializable]
	public class TimeRequirements
	{
		public PersistentMode persistentMode;

		public int time = 10;
	}

	public TimeRequirements timeRequirements;

	private float m_currentTime;

	private float m_bestTime;

	public override string Description
	{
		get
		{
			string description = base.Description;
			if (description.Contains("{0}"))
			{
				return string.Format(description, timeRequirements.time);
			}
			return description;
		}
	}

	public override float CompletionRatio => m_currentTime / (float)timeRequirements.time;

	public override float BestCompletionRatio => m_bestTime / (float)timeRequirements.time;

	public override bool IsComplete => SaveGameManager.GetChallengeValue(base.name) >= (float)timeRequirements.time;

	protected override void OnComplete()
	{
		m_currentTime = timeRequirements.time;
	}

	protected override void OnLoad()
	{
		m_bestTime = SaveGameManager.GetChallengeValue(base.name);
		if (timeRequirements.persistentMode == PersistentMode.MultipleRuns)
		{
			m_currentTime = m_bestTime;
		}
		else
		{
			m_currentTime = 0f;
		}
	}

	protected override void OnSave()
	{
		// Saves the larger of the current and best times, truncated by FloorToInt; for example,
		// 7.9 seconds saves as 7.
		SaveGameManager.SetChallengeValue(base.name, Mathf.FloorToInt(Mathf.Max(m_currentTime, m_bestTime)));
	}

	protected void Increment(float amount)
	{
		m_currentTime += amount;
		// Reaching the target pins the best time to the target and completes the challenge;
		// otherwise the best time is raised and saved on every call.
		if (m_currentTime >= (float)timeRequirements.time)
		{
			m_bestTime = timeRequirements.time;
			Complete();
		}
		else
		{
			m_bestTime = Mathf.Max(m_bestTime, m_currentTime);
			Save();
		}
	}

	protected void ResetTime()
	{
		m_currentTime = 0f;
	}
}
