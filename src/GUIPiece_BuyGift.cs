/*
 * The pushed gift offer: init names the gift product, the buy button opens its pack (GUIPiece_GiftPack, which
 * buys it through the store) and the close button hides the offer.
 */
public class GUIPiece_BuyGift : GUIPiece
{
	public UILabel titleLabel;
	public UILabel priceLabel;
	public GUIButton buyButton;
	public GUIButton closeButton;

	private Item m_gift;

	public void init(string giftName)
	{
		m_gift = ItemManager.Instance.GetItem(giftName);
		if (m_gift != null)
		{
			titleLabel.SetTerm(m_gift.DisplayName);
			priceLabel.text = m_gift.MoneyCost.ToString();
		}
	}

	private void OnButtonClicked(GUIButton button)
	{
		Hide();
		if (button == buyButton && m_gift != null)
		{
			GUIPiece.Get<GUIPiece_GiftPack>().Init(m_gift);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		buyButton.Clicked += OnButtonClicked;
		closeButton.Clicked += OnButtonClicked;
	}
}
