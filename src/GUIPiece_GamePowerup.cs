/*
 * The power-up button of a multiplayer run. Picking up a random power-up holds one chosen at
 * random from the location's power-ups and shows its icon; pressing the button (or UsePowerup)
 * uses it through the PowerupManager. Reset drops the held power-up.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPiece_GamePowerup : GUIPiece
{
	public GUIButton button;
	/// <summary> The held power-up's icon; hits on other players fly from here. </summary>
	public UISprite powerupIcon;

	private Powerup m_powerup;

	public Powerup HeldPowerup { get { return m_powerup; } }

	public void OnPickUpPowerup(GameObject pickup)
	{
		List<Powerup> powerups = PowerupManager.Instance.PowerupList;
		if (m_powerup || powerups.Count == 0)
			return;

		m_powerup = powerups[Random.Range(0, powerups.Count)];
		powerupIcon.spriteName = m_powerup.iconName;
		powerupIcon.gameObject.SetActive(true);
		PowerupManager.Instance.ClientPickUpPowerup(m_powerup);
	}

	public void UsePowerup()
	{
		if (!m_powerup)
			return;

		Powerup powerup = m_powerup;
		Reset();
		PowerupManager.Instance.ClientUsePowerup(powerup);
	}

	public void Reset()
	{
		m_powerup = null;
		powerupIcon.gameObject.SetActive(false);
	}

	private void OnButtonClicked(GUIButton b)
	{
		UsePowerup();
	}

	protected override void Awake()
	{
		base.Awake();
		button.Clicked += OnButtonClicked;
	}
}
