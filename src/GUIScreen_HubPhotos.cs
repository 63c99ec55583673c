/*
 * The photo album: a thumbnail for each photo taken (newest first, new ones marked until seen);
 * selecting one shows it large, and share hands it to the platform's share sheet where there is one.
 */
using System.Collections.Generic;

public class GUIScreen_HubPhotos : GUIScreen
{
	public GUIElementList thumbnailList;
	public UITexture photoTexture;
	public GUIButton shareButton;
	public GUITransition noPhotosTransition;

	private List<int> m_photoIds = new List<int>();
	private List<int> m_newPhotoIds = new List<int>();
	private int m_selectedId;

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening()
	{
		base.OnOpening();

		thumbnailList.ClearElements();
		foreach (int id in m_photoIds)
		{
			GUIElement_HubPhotoThumbnail thumbnail = thumbnailList.AddElement<GUIElement_HubPhotoThumbnail>();
			thumbnail.ScreenshotId = id;
			thumbnail.IsNew = m_newPhotoIds.Contains(id);
			thumbnail.button.Clicked = OnThumbnailClicked;
		}
		thumbnailList.UpdateElementPositions();
		m_newPhotoIds.Clear();

		noPhotosTransition.SetVisible(m_photoIds.Count == 0, true);
		Select(m_photoIds.Count > 0 ? m_photoIds[0] : 0);
	}

	public override void OnClosing()
	{
		base.OnClosing();
		Select(0);
	}

	private void Select(int screenshotId)
	{
		if (m_selectedId != 0)
			ScreenshotManager.Instance.UnloadImage(photoTexture, m_selectedId);
		m_selectedId = screenshotId;
		if (screenshotId != 0)
			ScreenshotManager.Instance.LoadImage(photoTexture, screenshotId);

		photoTexture.gameObject.SetActive(screenshotId != 0);
		shareButton.gameObject.SetActive(screenshotId != 0 && ScreenshotManager.IsSharingAvailable());
		thumbnailList.ForEachElement<GUIElement_HubPhotoThumbnail>(t => t.IsSelected = t.ScreenshotId == screenshotId);
	}

	private void OnThumbnailClicked(GUIButton button)
	{
		GUIElement_HubPhotoThumbnail thumbnail = thumbnailList.FindElement<GUIElement_HubPhotoThumbnail>(t => t.button == button);
		if (thumbnail)
			Select(thumbnail.ScreenshotId);
	}

	private void OnShareButtonClicked(GUIButton button)
	{
		ScreenshotManager.Instance.ShareScreenshot(m_selectedId);
	}

	private void OnPhotoTaken(int screenshotId)
	{
		m_photoIds.Insert(0, screenshotId);
		m_newPhotoIds.Add(screenshotId);
	}

	protected override void Awake()
	{
		base.Awake();
		shareButton.Clicked += OnShareButtonClicked;
		GUIScreen_GamePhoto.PhotoTaken += OnPhotoTaken;
	}

	private void OnDestroy()
	{
		GUIScreen_GamePhoto.PhotoTaken -= OnPhotoTaken;
	}
}
