/*
 * The super gift offer: the buy button opens the super gift's pack (GUIPiece_GiftPack buys it through the
 * store), the close button hides the offer.
 */
public class GUIPiece_SuperGift : GUIPiece
{
	public string giftName = "Item_Gift_Super";
	public GUIButton buyButton;
	public GUIButton closeButton;

	private void OnButtonClicked(GUIButton button)
	{
		Hide();
		if (button == buyButton)
		{
			GUIPiece.Get<GUIPiece_GiftPack>().Init(ItemManager.Instance.GetItem(giftName));
		}
	}

	protected override void Awake()
	{
		base.Awake();
		buyButton.Clicked += OnButtonClicked;
		closeButton.Clicked += OnButtonClicked;
	}
}
