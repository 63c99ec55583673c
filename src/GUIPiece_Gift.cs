/*
 * Shows a gift collection the player received; the continue button hides it and raises FinishedShowingGifts,
 * on which GiftManager finishes the hand-over.
 */
using System;

public class GUIPiece_Gift : GUIPiece
{
	public UILabel titleLabel;
	public GUIButton continueButton;

	public Action FinishedShowingGifts;

	public void ShowCollection(Item_Collection collection)
	{
		titleLabel.SetTerm(collection.DisplayName);
		Show();
	}

	private void OnContinueClicked(GUIButton button)
	{
		Hide();
		if (FinishedShowingGifts != null)
		{
			FinishedShowingGifts();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		continueButton.Clicked += OnContinueClicked;
	}
}
