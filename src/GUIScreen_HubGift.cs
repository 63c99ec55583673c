/*
 * The gift screen: watch a rewarded ad for the zone it was opened for, and receive rewards that
 * are waiting (from ads, or saved in the save game, e.g. granted by the server). Received rewards
 * are given to the player at once and listed on the screen.
 */
using System.Collections.Generic;
using System.Text;

public class GUIScreen_HubGift : GUIScreen
{
	public GUIButton watchAdButton;
	public GUITransition noAdTransition;
	public UILabel rewardsLabel;
	public string defaultZoneId = "cabin";

	private string m_zoneId;

	public void SetZoneId(string zoneId)
	{
		m_zoneId = zoneId;
	}

	public bool HasPendingRewards()
	{
		return SaveGameManager.HasPendingRewards();
	}

	/// <summary> Gives the rewards earned from ads and shows them here. </summary>
	public void ShowPendingAdRewards(bool snap = false)
	{
		StringBuilder text = new StringBuilder();
		foreach (Reward reward in new List<Reward>(AdManager.GetRewards()))
		{
			reward.GiveToPlayer(System.Guid.NewGuid().ToString());
			text.Append(reward.AnalyticsDescription).Append('\n');
		}
		SaveGameManager.Save();
		ShowRewards(text.ToString(), snap);
	}

	/// <summary> Gives the rewards waiting in the save game and shows them here. </summary>
	public void ShowPendingRewards()
	{
		StringBuilder text = new StringBuilder();
		foreach (SaveGamePendingReward pending in new List<SaveGamePendingReward>(SaveGameManager.GetPendingRewards()))
		{
			SaveGameManager.AddRewardItem(pending.ItemName, pending.ItemCount, pending.TransactionId);
			SaveGameManager.RemovePendingReward(pending.TransactionId);
			if (pending.Receive)
				text.Append(pending.ItemName).Append(" x").Append(pending.ItemCount).Append('\n');
		}
		SaveGameManager.Save();
		ShowRewards(text.ToString(), false);
	}

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening()
	{
		base.OnOpening();
		UpdateAdButton();
	}

	public override void OnClosed()
	{
		base.OnClosed();
		rewardsLabel.text = string.Empty;
	}

	private void ShowRewards(string text, bool snap)
	{
		rewardsLabel.text = text.TrimEnd('\n');
		if (!IsOpen)
			Get<GUIScreen_HubScreenTransition>().TransitionTo(this, "gift", snap, true);
	}

	private string ZoneId
	{
		get { return string.IsNullOrEmpty(m_zoneId) ? defaultZoneId : m_zoneId; }
	}

	private void UpdateAdButton()
	{
		bool canShow = AdManager.CanShowAd(ZoneId, AdType.Video);
		watchAdButton.gameObject.SetActive(canShow);
		noAdTransition.SetVisible(!canShow, false);
	}

	private void OnWatchAdButtonClicked(GUIButton button)
	{
		AdManager.ShowAd(ZoneId, AdType.Video, OnAdFinished);
	}

	private void OnAdFinished(bool shown)
	{
		if (AdManager.HasPendingRewards())
			ShowPendingAdRewards();
		UpdateAdButton();
	}

	protected override void Awake()
	{
		base.Awake();
		watchAdButton.Clicked += OnWatchAdButtonClicked;
	}
}
