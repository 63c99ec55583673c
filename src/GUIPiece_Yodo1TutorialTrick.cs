/*
 * The guided tutorial's trick overlay (swipe step): StartTrick, sent by the overlay's animation event, shows the
 * swipe arrows.
 */
public class GUIPiece_Yodo1TutorialTrick : GUIPiece
{
	public GUITransition arrowsTransition;

	public void StartTrick()
	{
		arrowsTransition.Show();
	}

	protected override void OnHiding()
	{
		arrowsTransition.Hide();
	}
}
