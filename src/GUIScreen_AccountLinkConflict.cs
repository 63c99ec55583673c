/*
 * Shown while linking an online account found the account already tied to another player: it
 * shows both players and lets the user keep this one, switch to the other, or cancel the link.
 * The choice is handed to the link task, and the screen closes.
 */
using UnityEngine;

public class GUIScreen_AccountLinkConflict : GUIScreen
{
	public UILabel currentPlayerLabel;
	public UILabel otherPlayerLabel;
	public GUIButton currentPlayerButton;
	public GUIButton otherPlayerButton;
	public GUIButton cancelButton;

	private OnlineTask_LinkAccount Task
	{
		get { return OnlineManager.Instance.CurrentTask as OnlineTask_LinkAccount; }
	}

	public bool ShouldShow
	{
		get
		{
			OnlineTask_LinkAccount task = Task;
			return task != null && task.HasConflict && task.CurrentConflictResolution == OnlineTask_LinkAccount.ConflictResolution.None;
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();
		OnlineTask_LinkAccount task = Task;
		if (task != null)
		{
			currentPlayerLabel.text = Describe(task.CurrentConflictPlayer);
			otherPlayerLabel.text = Describe(task.OtherConflictPlayer);
		}
	}

	public override bool OnBack()
	{
		Resolve(OnlineTask_LinkAccount.ConflictResolution.Abort);
		return true;
	}

	private static string Describe(OnlinePlayer player)
	{
		return player != null ? player.name + "\n" + player.rank + "\n" + player.stars : string.Empty;
	}

	private void Resolve(OnlineTask_LinkAccount.ConflictResolution resolution)
	{
		OnlineTask_LinkAccount task = Task;
		if (task != null)
			task.ResolveConflict(resolution);
		GUIScreenManager.PopScreen();
	}

	private void OnButtonClicked(GUIButton button)
	{
		if (button == currentPlayerButton)
			Resolve(OnlineTask_LinkAccount.ConflictResolution.CurrentPlayer);
		else if (button == otherPlayerButton)
			Resolve(OnlineTask_LinkAccount.ConflictResolution.OtherPlayer);
		else
			Resolve(OnlineTask_LinkAccount.ConflictResolution.Abort);
	}

	protected override void Awake()
	{
		base.Awake();
		currentPlayerButton.Clicked += OnButtonClicked;
		otherPlayerButton.Clicked += OnButtonClicked;
		cancelButton.Clicked += OnButtonClicked;
	}
}
