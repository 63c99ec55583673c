/*
 * The list of gift packs on sale (GiftManager's current gift set), a button each: a click opens that pack in
 * GUIPiece_GiftPack; the close button hides the list. The show argument names the caller, for analytics.
 */
using System.Collections.Generic;

public class GUIPiece_GiftList : GUIPiece
{
	public GUIElementList giftList;
	public GUIButton closeButton;

	private List<Item_Product> m_gifts = new List<Item_Product>();

	protected override void OnShowing()
	{
		m_gifts = GiftManager.Instance.GetCurrentGiftSet();
		giftList.ClearElements();
		foreach (Item_Product gift in m_gifts)
		{
			GUIElement_ShopItem element = giftList.AddElement<GUIElement_ShopItem>();
			element.Item = gift;
			element.button.Clicked = OnGiftClicked;
		}
		giftList.UpdateElementPositions();
		Yodo1SDKManager.EventWithJson("SHOW_GIFT_LIST_" + ShowArgument, string.Empty);
	}

	private void OnGiftClicked(GUIButton button)
	{
		GUIElement_ShopItem element = giftList.FindElement<GUIElement_ShopItem>(e => e.button == button);
		Hide();
		GUIPiece.Get<GUIPiece_GiftPack>().Init(element.Item);
	}

	private void OnCloseClicked(GUIButton button)
	{
		Hide();
	}

	protected override void Awake()
	{
		base.Awake();
		closeButton.Clicked += OnCloseClicked;
	}
}
