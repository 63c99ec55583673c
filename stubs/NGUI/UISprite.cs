/*
 * Stand-in for NGUI's UISprite (the UI library is not in the repository): a widget showing the
 * named sprite of an atlas. There is no renderer; the names are held.
 */
public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}
