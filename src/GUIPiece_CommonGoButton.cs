/*
 * The big Go button shared by the title and the hub; its owner listens to button.Clicked.
 */
public class GUIPiece_CommonGoButton : GUIPiece
{
	public GUIButton button;
}
