/*
 * Base of the commentator hints: each kind listens for a game event and then shows its messages
 * once. A shown hint is remembered in the save game and stays off afterwards; the CommentManager
 * switches the hints on and off to match the save (SyncComments).
 */
using System.Collections.Generic;
using UnityEngine;

public class Comment : MonoBehaviour
{
	private const string CompletedKeyPrefix = "comment-";

	public List<CommentMessage> messages = new List<CommentMessage>();
	/// <summary>
	/// Runs the player must have finished before the hint may show.
	/// </summary>
	public int minRuns = 0;

	public bool IsCompleted
	{
		get { return SaveGameManager.GetProperty(CompletedKeyPrefix + name, 0) != 0; }
	}

	/// <summary>
	/// Shows this hint's messages through the commentator and completes it.
	/// </summary>
	protected void ShowMessagesAndComplete()
	{
		if(IsCompleted || CommentManager.Instance.Runs < minRuns)
		{
			return;
		}
		foreach(CommentMessage message in messages)
		{
			CommentManager.Instance.ShowMessage(message, 0f, false);
		}
		Complete();
	}

	/// <summary>
	/// Marks the hint as done for good and switches it off.
	/// </summary>
	protected void Complete()
	{
		SaveGameManager.SetProperty(CompletedKeyPrefix + name, 1);
		enabled = false;
	}
}
