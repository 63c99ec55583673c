/*
 * Takes the in-game photos. TakeScreenshot lets an automatic photo frame the camera first, then at
 * the end of the frame renders the main camera into a new image (the width of the screen, shifted
 * by the photo offset, at full size with high quality photos and half size without) and hands
 * back its id. Images are kept by id; Load/Unload put an image (or its thumbnail, a quarter-size
 * copy) on a UI texture and take it off. Sharing posts the photo through the platform SDK, where
 * the platform offers sharing, and logs the SDK's answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotManager : Singleton<ScreenshotManager>
{
	public delegate CameraTarget CameraTargetCallback();

	private const string HighQualityPhotosKey = "high_quality_photos";

	private Dictionary<int, Texture2D> m_images = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> m_thumbnails = new Dictionary<int, Texture2D>();
	private int m_nextId = 1;

	public bool HighQualityPhotosEnabled
	{
		get
		{
			return PlayerPrefs.GetInt(HighQualityPhotosKey, 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(HighQualityPhotosKey, value ? 1 : 0);
		}
	}

	public static bool IsSharingAvailable()
	{
		return Yodo1SDKManager.isShowShare();
	}

	public void TakeScreenshot(System.Action<int> onTaken, float photoOffsetX, CameraTargetCallback cameraTargetCallback)
	{
		if (cameraTargetCallback != null)
		{
			cameraTargetCallback();
		}
		StartCoroutine(RenderScreenshot(onTaken, photoOffsetX));
	}

	private IEnumerator RenderScreenshot(System.Action<int> onTaken, float photoOffsetX)
	{
		yield return new WaitForEndOfFrame();
		float scale = HighQualityPhotosEnabled ? 1f : 0.5f;
		int width = Mathf.RoundToInt(Screen.width * (1f - Mathf.Abs(photoOffsetX)) * scale);
		int height = Mathf.RoundToInt(Screen.height * scale);
		RenderTexture renderTexture = new RenderTexture(width, height, 24);
		Camera camera = MainCamera.Instance.GetComponent<Camera>();
		RenderTexture target = camera.targetTexture;
		camera.targetTexture = renderTexture;
		camera.Render();
		camera.targetTexture = target;
		int id = m_nextId++;
		Texture2D image = new Texture2D(width, height);
		image.name = "photo_" + id;
		m_images[id] = image;
		Texture2D thumbnail = new Texture2D(Mathf.Max(1, width / 4), Mathf.Max(1, height / 4));
		thumbnail.name = image.name + "_thumbnail";
		m_thumbnails[id] = thumbnail;
		onTaken(id);
	}

	public void ShareScreenshot(int screenshotId)
	{
		if (m_images.ContainsKey(screenshotId) && IsSharingAvailable())
		{
			Yodo1SDKManager.instance.ShareCallback = OnShared;
			Yodo1SDKManager.PostStatus(string.Empty, Yodo1U3dConstants.Yodo1SNSType.Yodo1SNSTypeWeixinMoments, m_images[screenshotId].name, string.Empty);
		}
	}

	private void OnShared(bool result)
	{
		Debug.Log("Photo shared: " + result);
	}

	public void LoadImage(UITexture texture, int screenshotId)
	{
		Texture2D image;
		if (m_images.TryGetValue(screenshotId, out image))
		{
			texture.mainTexture = image;
		}
	}

	public void UnloadImage(UITexture texture, int screenshotId)
	{
		if (m_images.ContainsKey(screenshotId) && texture.mainTexture == m_images[screenshotId])
		{
			texture.mainTexture = null;
		}
	}

	public void LoadThumbnailImage(UITexture texture, int screenshotId)
	{
		Texture2D thumbnail;
		if (m_thumbnails.TryGetValue(screenshotId, out thumbnail))
		{
			texture.mainTexture = thumbnail;
		}
	}

	public void UnloadThumbnailImage(UITexture texture, int screenshotId)
	{
		if (m_thumbnails.ContainsKey(screenshotId) && texture.mainTexture == m_thumbnails[screenshotId])
		{
			texture.mainTexture = null;
		}
	}
}
