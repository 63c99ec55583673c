/*
 * The player's name and avatar as the online account shows them. The name is typed into the
 * input; when editing stops, a changed name is saved and NameChanged raised. The avatar button
 * steps to the next unlocked avatar, saves it and raises AvatarChanged.
 */
using System;
using UnityEngine;

public class GUIPlayerName : MonoBehaviour
{
	public UIInput nameInput;
	public GUIButton avatarButton;
	public UISprite avatarSprite;
	public string avatarItemSetName = "avatar";

	public Action<Item> AvatarChanged;
	public Action<string> NameChanged;

	private bool m_wasEditing;

	public bool IsEditing { get { return nameInput.isSelected; } }

	public void StopEditing()
	{
		nameInput.isSelected = false;
		CommitName();
	}

	private void CommitName()
	{
		m_wasEditing = false;
		string newName = nameInput.value.Trim();
		if (newName.Length > 0 && newName != OnlineManager.Instance.PlayerName)
		{
			OnlineManager.Instance.PlayerName = newName;
			if (NameChanged != null)
				NameChanged(newName);
		}
		nameInput.value = OnlineManager.Instance.PlayerName;
	}

	private void OnAvatarButtonClicked(GUIButton button)
	{
		ItemSet avatars = ItemManager.Instance.GetItemSet(avatarItemSetName);
		if (avatars == null || avatars.itemsList.Count == 0)
			return;

		Item current = ItemManager.Instance.GetItem(avatarItemSetName, OnlineManager.Instance.PlayerAvatar);
		int index = avatars.itemsList.IndexOf(current);
		for (int i = 1; i <= avatars.itemsList.Count; ++i)
		{
			Item next = avatars.itemsList[(index + i) % avatars.itemsList.Count];
			if (next.Unlocked)
			{
				OnlineManager.Instance.PlayerAvatar = next.name;
				avatarSprite.spriteName = next.IconName;
				if (AvatarChanged != null)
					AvatarChanged(next);
				return;
			}
		}
	}

	private void Awake()
	{
		avatarButton.Clicked += OnAvatarButtonClicked;
	}

	private void OnEnable()
	{
		nameInput.value = OnlineManager.Instance.PlayerName;
		Item avatar = ItemManager.Instance.GetItem(avatarItemSetName, OnlineManager.Instance.PlayerAvatar);
		if (avatar)
			avatarSprite.spriteName = avatar.IconName;
	}

	private void Update()
	{
		// Leaving the input (selecting anything else) ends the edit as StopEditing does.
		if (IsEditing)
			m_wasEditing = true;
		else if (m_wasEditing)
			CommitName();
	}
}
