/*
 * Lays out one news post top to bottom and sizes its background to fit. Setup places the title,
 * then the optional image, message and link button one under another. It moves a running Y
 * position downward with innerSpacing gaps and finally reports the total height through
 * SizeOffset. Input on the link button, or on an invisible fallback button, becomes the
 * NavigatedRight, NavigatedLeft, Scrolled and Focused callbacks for the owner, and clicks open the
 * link while it can be opened.
 */
using UnityEngine;

public class GUIElement_HubNewsItem : GUIElement_Base
{
	public UILabel titleLabel;
	public UILabel dateLabel;
	public UILabel personalLabel;
	public TextureResourceLoader imageLoader;
	public UITexture imageTexture;
	public UILabel messageLabel;
	public GUIButton hiddenButton;
	public GUIButton linkButton;
	public UILabel linkButtonLabel;
	public UIWidget background;

	public int outerSpacing = 100;
	public int innerSpacing = 50;

	public int imageStartOffset = 174;
	public int imageEndOffset = 0;

	public int linkButtonHeight = 264;

	private Vector2 m_sizeOffset = Vector2.zero;
	public override Vector2 SizeOffset { get { return m_sizeOffset; } }
	
	public System.Action NavigatedRight;
	public System.Action NavigatedLeft;
	public System.Action<float> Scrolled;
	public System.Action<bool> Focused;

	private OnlineNewsItem m_newsItem;
	public OnlineNewsItem NewsItem { get { return m_newsItem; } }

	public void Setup(OnlineNewsItem newsItem)
	{
		m_newsItem = newsItem;
		titleLabel.text = newsItem.Title;
		dateLabel.text = newsItem.PostedDate;
		personalLabel.enabled = newsItem.IsPersonal;

		// Y grows upward, so the layout runs into negative values. For example, a title at y 0
		// with height 60 and innerSpacing 50 gives a starting position of -110.
		float currentPosY = titleLabel.transform.localPosition.y - titleLabel.height - innerSpacing;

		imageLoader.TextureName = newsItem.ImageResourceName;
		// Continuing the example with imageStartOffset 174, the image top sits at -110 + 174 = 64.
		// The fixed height of 512 moves the cursor to -448, imageEndOffset 0 leaves it there, and
		// one more gap makes it -498.
		if (imageLoader.IsLoaded) {
			currentPosY += imageStartOffset;
			SetYPos(imageTexture.transform, currentPosY);
			imageTexture.width = 1024;
			imageTexture.height = 512;
			// Only the upper half of the texture, v from 0.5 to 1, is drawn into the 1024 by 512
			// rectangle.
			imageTexture.uvRect = new Rect(0, 0.5f, 1, 0.5f);
			imageTexture.gameObject.SetActive(true);
			currentPosY -= imageTexture.height;
			currentPosY += (float)imageEndOffset;
			currentPosY -= innerSpacing;
		} else {
			imageTexture.gameObject.SetActive(false);
		}

		if (!string.IsNullOrEmpty(newsItem.Message)) {
			SetYPos(messageLabel.transform, currentPosY);
			messageLabel.enabled = true;
			messageLabel.text = newsItem.Message;
			// ProcessText is called so that height reflects the new text before it is subtracted.
			messageLabel.ProcessText();
			currentPosY -= messageLabel.height;
			currentPosY -= innerSpacing;
		} else {
			messageLabel.enabled = false;
		}

		if (newsItem.Link != null) {
			SetYPos(linkButton.transform, currentPosY);
			linkButton.gameObject.SetActive(true);
			// Focus goes to the link button when there is a link and otherwise to hiddenButton, so
			// navigation input still reaches OnLinkButtonNavigate.
			UICamera.selectedObject = linkButton.gameObject;
			UpdateLinkButton();
			currentPosY -= linkButtonHeight;
			currentPosY -= innerSpacing;
		} else {
			linkButton.gameObject.SetActive(false);
			UICamera.selectedObject = hiddenButton.gameObject;
		}

		// outerSpacing is added below the last element, and the background height is the positive
		// distance covered. For example, a cursor at -498 gives a height of 498 and a SizeOffset.y
		// of -598.
		m_sizeOffset.y = currentPosY - (float)outerSpacing;
		background.height = Mathf.RoundToInt(-currentPosY);
	}

	private void UpdateLinkButton()
	{
		linkButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
		// The button shows as selected whenever the link reports it cannot open, and it is
		// refreshed after each successful Open call.
		linkButton.IsSelected = !m_newsItem.Link.CanOpen;

		GUIUtils.SetTerm(linkButtonLabel, m_newsItem.Link.Text);
	}

	private void SetYPos(Transform trans, float yPos)
	{
		trans.localPosition = new Vector3(trans.localPosition.x, yPos, trans.localPosition.z);
	}

	void Awake()
	{
		linkButton.Clicked += OnLinkButtonClicked;
		hiddenButton.Clicked += OnLinkButtonClicked;
		linkButton.CustomNavigate += OnLinkButtonNavigate;
		hiddenButton.CustomNavigate += OnLinkButtonNavigate;
		linkButton.Focused += OnLinkButtonFocused;
		hiddenButton.Focused += OnLinkButtonFocused;
	}

	void OnLinkButtonClicked(GUIButton button)
	{
		if (m_newsItem.Link != null && m_newsItem.Link.CanOpen) {
			m_newsItem.Link.Open();
			UpdateLinkButton();
		}
	}

	bool OnLinkButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		// Held-key repeats are ignored. Up scrolls by +1 and Down by -1, and the method returns
		// true for every direction and every repeat.
		if (!isRepeat) {
			switch (navigationDir) {
			case GUINavigationDir.Right:
				NavigatedRight();
				break;
			case GUINavigationDir.Left:
				NavigatedLeft();
				break;
			case GUINavigationDir.Up:
				Scrolled(1.0f);
				break;
			case GUINavigationDir.Down:
				Scrolled(-1.0f);
				break;
			}
		}

		return true;
	}

	void OnLinkButtonFocused(GUIButton button, bool isFocused)
	{
		Focused(isFocused);
	}
}
