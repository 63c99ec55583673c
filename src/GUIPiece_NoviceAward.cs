/*
 * The novice award panel: one slot per login day. It hands its slots to the NoviceAwardManager,
 * marks the days already claimed, and its claim button takes today's reward.
 */
using System.Collections.Generic;

public class GUIPiece_NoviceAward : GUIPiece
{
	public SevenReward[] rewards = new SevenReward[0];
	public GUIButton claimButton;
	public GUIButton closeButton;

	protected override void OnShowing()
	{
		base.OnShowing();
		Refresh();
	}

	public override bool OnBack()
	{
		Hide();
		return true;
	}

	private void Refresh()
	{
		for (int i = 0; i < rewards.Length; ++i)
		{
			rewards[i].init();
			rewards[i].spriteSuccess.gameObject.SetActive(i < NoviceAwardManager.instance.CurrentDay);
		}
		claimButton.IsDisabled = !NoviceAwardManager.instance.CanReceive();
	}

	private void OnButtonClicked(GUIButton button)
	{
		if (button == claimButton)
		{
			int day = NoviceAwardManager.instance.CurrentDay;
			if (NoviceAwardManager.instance.Receive() && day < rewards.Length)
				rewards[day].finish();
			Refresh();
		}
		else
		{
			Hide();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		claimButton.Clicked += OnButtonClicked;
		closeButton.Clicked += OnButtonClicked;
	}

	protected override void Start()
	{
		base.Start();
		NoviceAwardManager.instance.LoadItems(new List<LoginReward>(rewards));
	}
}
