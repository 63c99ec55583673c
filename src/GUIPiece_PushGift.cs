/*
 * Holds when the hub last pushed the gift offer: GUIScreen_Hub shows it the first time, then again once interval
 * minutes have passed.
 */
using System;

public class GUIPiece_PushGift : GUIPiece
{
	/// <summary> Minutes between two pushes of the gift offer. </summary>
	public float interval = 30f;

	[NonSerialized]
	public bool isFirstBuyGift;
	[NonSerialized]
	public DateTime buyGiftTime;
}
