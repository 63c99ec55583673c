/*
 * Loads a photo thumbnail lazily, based on where it sits horizontally in the UI camera's viewport.
 * Each Update, a thumbnail inside the load range counts up visible time and loads once
 * LazyLoadVisibleTime is reached. A thumbnail outside the range counts up invisible time and
 * unloads after LazyLoadInvisibleTime, unless it is selected. OnEnable resets the timers and shows
 * the loading object, OnDisable unloads, and unloading restores the texture captured in Awake.
 */
using UnityEngine;

public class GUIElement_HubPhotoThumbnail : GUIElement_Base
{
	// How much off-screen to the screen border does before the photo should start loading
	public const float LazyLoadVisibleOffset = 0.6f;
	// How long to wait (when visible) before loading photo
	public const float LazyLoadVisibleTime = 0.6f;
	// How long to wait before unloading (when invisible) before unloading photo
	public const float LazyLoadInvisibleTime = 5f;

	public UITexture thumbnailTexture;
	public GUIButton button;
	public GameObject loadingObject;
	public PrefabReference newObject;

	public float selectedScale = 1.1f;
	public Color selectedColour = Color.yellow;

	private int m_screenshotId;
	public int ScreenshotId {
		get { return m_screenshotId; }
		set { m_screenshotId = value; }
	}

	private bool m_isImageLoaded;

	private bool m_isSelected;
	public bool IsSelected {
		get { return m_isSelected; }
		set { 
			// Only a real change restyles the thumbnail, and both selecting and deselecting hide
			// the new sticker.
			if (m_isSelected != value) {
				m_isSelected = value;
				button.sprite.color = value ? selectedColour : Color.white;
				newObject.GetInstance<GUINewSticker>().Hide();
				transform.localScale = value ? selectedScale * Vector3.one : Vector3.one;
			}
		}
	}

	public bool IsNew {
		get { return newObject.GetInstance<GUINewSticker>().IsShowing; }
		set { newObject.GetInstance<GUINewSticker>().IsShowing = value; }
	}

	private float m_visibleTimer;
	private float m_invisibleTimer;

	private Texture m_originalTexture;

	public void LoadThumbnail()
	{
		ScreenshotManager.Instance.LoadThumbnailImage(thumbnailTexture, m_screenshotId);
		m_isImageLoaded = true;
		loadingObject.SetActive(false);
	}

	public void UnloadThumbnail()
	{
		ScreenshotManager.Instance.UnloadThumbnailImage(thumbnailTexture, m_screenshotId);
		thumbnailTexture.mainTexture = m_originalTexture;
		m_isImageLoaded = false;
		loadingObject.SetActive(true);
	}

	void OnEnable()
	{
		m_isImageLoaded = false;
		m_visibleTimer = 0;
		m_invisibleTimer = 0;
		loadingObject.SetActive(true);
	}

	void OnDisable()
	{
		if (ScreenshotManager.Instance) {
			UnloadThumbnail();
		}
	}

	private Vector3 WorldToViewportSpace(Vector3 worldPos)
	{
		return UICamera.mainCamera.WorldToViewportPoint(worldPos);
	}

	private bool ShoudLoadImage()
	{
		Vector3 viewPos = WorldToViewportSpace(transform.position);
		// Viewport x runs from 0 to 1 across the screen, so the load range is -0.6 to 1.6, that
		// is, up to 0.6 screen widths beyond either edge. y is not checked.
		return viewPos.x >= -LazyLoadVisibleOffset && viewPos.x <= (1.0f + LazyLoadVisibleOffset);
	}

	protected virtual void Awake()
	{
		m_originalTexture = thumbnailTexture.mainTexture;
	}

	protected virtual void Update()
	{
		if (ShoudLoadImage()) {
			if (!m_isImageLoaded) {
				// The timers use unscaled time, so loading and unloading still progress while game
				// time is paused or slowed.
				m_visibleTimer = Mathf.Max(0f, m_visibleTimer + Time.unscaledDeltaTime);
				m_invisibleTimer = 0f;
				if (m_visibleTimer >= LazyLoadVisibleTime) {
					LoadThumbnail();
				}
			}
		} else if (m_isImageLoaded) {
			m_visibleTimer = 0f;
			m_invisibleTimer = Mathf.Max(0f, m_invisibleTimer + Time.unscaledDeltaTime);
			// A selected thumbnail is never unloaded while off screen, however long it stays
			// there.
			if (m_invisibleTimer >= LazyLoadInvisibleTime && !IsSelected) {
				UnloadThumbnail();
			}
		}
	}

}
