/*
 * The "new" sticker on a tile: shown or hidden by setting IsShowing.
 */
using UnityEngine;

public class GUINewSticker : MonoBehaviour
{
	public GameObject stickerObject;

	public bool IsShowing
	{
		get { return stickerObject.activeSelf; }
		set { stickerObject.SetActive(value); }
	}

	public void Hide()
	{
		IsShowing = false;
	}
}
