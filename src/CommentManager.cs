/*
 * The commentator: shows queued hint messages one after another on the commentator piece, each
 * for its stay time in real seconds, counts the player's runs, and keeps the hint components
 * (its children) switched on only while they have not been shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommentManager : Singleton<CommentManager>
{
	private const string RunsKey = "comment_runs";

	private class QueuedMessage
	{
		public CommentMessage message;
		public float stayTime;
		public bool setColor;
	}

	public float defaultStayTime = 3f;

	private Queue<QueuedMessage> m_queue = new Queue<QueuedMessage>();
	private QueuedMessage m_current;
	private float m_hideTime;

	public bool IsShowingCommentator
	{
		get { return m_current != null; }
	}

	/// <summary>
	/// Runs finished since the save was made.
	/// </summary>
	public int Runs
	{
		get { return SaveGameManager.GetProperty(RunsKey, 0); }
	}

	/// <summary>
	/// Queues a message; a stay time of 0 uses the default.
	/// </summary>
	public void ShowMessage(CommentMessage message, float stayTime, bool setColor)
	{
		QueuedMessage queued = new QueuedMessage();
		queued.message = message;
		queued.stayTime = stayTime > 0f ? stayTime : defaultStayTime;
		queued.setColor = setColor;
		m_queue.Enqueue(queued);

		if(m_current == null)
		{
			ShowNext();
		}
	}

	/// <summary>
	/// Hides the commentator now and drops the queued messages.
	/// </summary>
	public void Hide()
	{
		m_queue.Clear();
		m_current = null;
		GUIPiece.Get<GUIPiece_Commentator>().Hide();
	}

	public void IncrementRuns()
	{
		SaveGameManager.SetProperty(RunsKey, Runs + 1);
		SyncComments();
	}

	/// <summary>
	/// Switches each hint on while it has not been shown, off once it has.
	/// </summary>
	public void SyncComments()
	{
		foreach(Comment comment in GetComponentsInChildren<Comment>(true))
		{
			comment.enabled = !comment.IsCompleted;
		}
	}

	private void ShowNext()
	{
		if(m_queue.Count == 0)
		{
			m_current = null;
			GUIPiece.Get<GUIPiece_Commentator>().Hide();
			return;
		}

		m_current = m_queue.Dequeue();
		m_hideTime = Time.realtimeSinceStartup + m_current.stayTime;
		GUIPiece.Get<GUIPiece_Commentator>().ShowMessage(m_current.message.text, m_current.message.expression, m_current.setColor);
	}

	private void Start()
	{
		SyncComments();
	}

	private void Update()
	{
		if(m_current != null && Time.realtimeSinceStartup >= m_hideTime)
		{
			ShowNext();
		}
	}
}
