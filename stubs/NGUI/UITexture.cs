/*
 * Stand-in for NGUI's UITexture (the UI library is not in the repository): a widget showing a
 * texture through a UV rectangle. There is no renderer; the values are held.
 */
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
