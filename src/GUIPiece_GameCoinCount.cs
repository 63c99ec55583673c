/*
 * The run's coin count, shown for a while whenever a coin is collected unless a mission blocks it (the challenge
 * attack modes show their own panel).
 */
using UnityEngine;

public class GUIPiece_GameCoinCount : GUIPiece
{
	public UILabel coinCountLabel;
	public float showDuration = 2.0f;

	private float m_hideTime;

	public bool BlockAutoShow { get; set; }

	private void OnEnable()
	{
		Collectable_Coin.Collected += OnCoinCollected;
	}

	private void OnDisable()
	{
		Collectable_Coin.Collected -= OnCoinCollected;
	}

	private void OnCoinCollected(Collectable_Coin coin)
	{
		coinCountLabel.text = SaveGameManager.CurrentMissionTotalCoins.ToString();
		if (!BlockAutoShow)
		{
			m_hideTime = Time.time + showDuration;
			Show();
		}
	}

	protected override void OnUpdate()
	{
		if (Time.time >= m_hideTime)
		{
			Hide();
		}
	}
}
