/*
 * The lucky video offer before a run: watching a rewarded video gives one boost for the run, picked
 * at random: double coins at the end (GetCoinBuffer), a super blue boost at the start (given when
 * the load screen opens) or a full combo meter (SetComboBuffer when the score shows). Skipping, or
 * a video not finished, starts the run without one.
 */
using UnityEngine;

public class GUIPiece_Yodo1Video : GUIPiece
{
	public enum Buffer
	{
		None,
		Coin,
		Booster,
		Combo
	}

	public GUIButton watchButton;
	public GUIButton skipButton;

	private Buffer m_buffer = Buffer.None;

	public Buffer CurrentBuffer { get { return m_buffer; } }

	/// <summary> The extra coin multiplier the boost gives: 1 for double coins, else 0. </summary>
	public int GetCoinBuffer()
	{
		return m_buffer == Buffer.Coin ? 1 : 0;
	}

	public void ResetVideoValue()
	{
		m_buffer = Buffer.None;
	}

	/// <summary> Fills the combo meter when the boost is the combo one; the boost is then used. </summary>
	public void SetComboBuffer()
	{
		bool hasBuffer = m_buffer == Buffer.Combo;
		GUIPiece.Get<GUIPiece_GameScore>().SetVideoBufferComboMax(hasBuffer);
		if (hasBuffer)
			m_buffer = Buffer.None;
	}

	/// <summary> The rewarded video has ended; finished says whether it was watched to the end. </summary>
	public void CallbackVedioReward(bool finished)
	{
		m_buffer = finished ? (Buffer)Random.Range((int)Buffer.Coin, (int)Buffer.Combo + 1) : Buffer.None;
		Hide();
		Mission.Instance.Begin();
	}

	private void OnWatchButtonClicked(GUIButton button)
	{
		Yodo1SDKManager.ShowAdVideo(Yodo1SDKManager.VideoStatus.BUFFER);
	}

	private void OnSkipButtonClicked(GUIButton button)
	{
		m_buffer = Buffer.None;
		Hide();
		Mission.Instance.Begin();
	}

	private void OnGameLoadOpened(GUIScreen screen)
	{
		if (m_buffer == Buffer.Booster)
		{
			m_buffer = Buffer.None;
			GUIScreen.Get<GUIScreen_GameLoad>().SetVideoBufferBooster(true);
		}
	}

	public override bool OnBack()
	{
		OnSkipButtonClicked(skipButton);
		return true;
	}

	protected override void Awake()
	{
		base.Awake();
		watchButton.Clicked += OnWatchButtonClicked;
		skipButton.Clicked += OnSkipButtonClicked;
	}

	protected override void Start()
	{
		base.Start();
		GUIScreen.Get<GUIScreen_GameLoad>().Opened += OnGameLoadOpened;
	}
}
