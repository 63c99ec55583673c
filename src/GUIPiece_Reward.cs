/*
 * The reward popup: a message, the tokens given (with the token icon) and a collect button that
 * closes it.
 */
using UnityEngine;

public class GUIPiece_Reward : GUIPiece
{
	public UILabel messageLabel;
	public UILabel tokenLabel;
	public UISprite iconSprite;
	public GUIButton collectButton;

	public void changeMessageText(string text)
	{
		messageLabel.text = text;
		tokenLabel.gameObject.SetActive(false);
		iconSprite.gameObject.SetActive(false);
	}

	public void setToken(int tokens)
	{
		tokenLabel.text = "x" + tokens;
		tokenLabel.gameObject.SetActive(true);
	}

	public void spriteIconShow()
	{
		iconSprite.gameObject.SetActive(true);
	}

	public override bool OnBack()
	{
		Hide();
		return true;
	}

	private void OnCollectButtonClicked(GUIButton button)
	{
		Hide();
	}

	protected override void Awake()
	{
		base.Awake();
		collectButton.Clicked += OnCollectButtonClicked;
	}
}
