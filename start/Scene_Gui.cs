/*
 * The boot scene's GUI: the UI root (UIRoot, the GUI camera with UICamera, GUIScreenManager) with one object per
 * screen and piece, inactive until opened or shown, and the screen transition manager. Each element list gets a
 * template of the element kind its owner adds to it; what only shows something is filled by the generic step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class BootScene
{
	/// <summary>The element kind each owner's list holds, as the owners' AddElement calls name it.</summary>
	static readonly Dictionary<string, Type> s_listElements = new Dictionary<string, Type>
	{
		{ "GUIElement_GameNetPlayerPoints.pointList", typeof(GUIElement_CommonToggleSprite) },
		{ "GUIElement_HubFriendsPlayer.accountList", typeof(GUIElement_HubFriendsPlayerAccount) },
		{ "GUIElement_ShopItemSetCategory.itemList", typeof(GUIElement_ShopItem) },
		{ "GUIPiece_GameBooster.boosterList", typeof(GUIElement_GameBooster) },
		{ "GUIPiece_GameNetChallenge.countToggleList", typeof(GUIElement_CommonToggleSprite) },
		{ "GUIPiece_GameNetPoints.playerPointsList", typeof(GUIElement_GameNetPlayerPoints) },
		{ "GUIPiece_GiftList.giftList", typeof(GUIElement_ShopItem) },
		{ "GUIPiece_HubMission.thumbnailList", typeof(GUIElement_HubMissionThumbnail) },
		{ "GUIScreen_GameLoad.boosterList", typeof(GUIElement_GameBooster) },
		{ "GUIScreen_GameNetPodium.playerPlacementList", typeof(GUIElement_GameNetPodiumPlacement) },
		{ "GUIScreen_HubEventMissions.objectiveList", typeof(GUIElement_HubMissionObjective) },
		{ "GUIScreen_HubNews.newsItemList", typeof(GUIElement_HubNewsItem) },
		{ "GUIScreen_HubPhotos.thumbnailList", typeof(GUIElement_HubPhotoThumbnail) },
		{ "GUIScreen_HubProfile.challengesList", typeof(GUIElement_HubChallenge) },
		{ "GUIScreen_HubProfile.friendList", typeof(GUIElement_HubFriendsPlayer) },
		{ "GUIScreen_HubProfile.itemList", typeof(GUIElement_HubItemProgress) },
		{ "GUIScreen_HubProfile.starsList", typeof(GUIElement_CommonStar) },
		{ "GUIScreen_HubSettings.accountList", typeof(GUIElement_HubSettingsAccount) },
		{ "GUIScreen_HubSettings.accountPlayerNameList", typeof(GUIElement_HubAccountPlayerName) },
		{ "GUIScreen_HubShop.categoryList", typeof(GUIElement_ShopItemSetCategory) },
		{ "GUIScreen_HubSupport.categoryList", typeof(GUIElement_HubSupportCategory) },
		{ "GUIScreen_HubVersus.missionList", typeof(GUIElement_HubNetLobbyMission) },
		{ "GUIScreen_HubVersus.netAddressList", typeof(GUIElement_NetAddress) },
		{ "GUIScreen_HubVersus.playerList", typeof(GUIElement_HubNetLobbyPlayer) },
		{ "GUIScreen_HubVersus.serverList", typeof(GUIElement_HubNetLobbyServer) },
		{ "GUIScreen_Title.accountList", typeof(GUIElement_HubSettingsAccount) },
		{ "GUIScreen_Title.challengeList", typeof(GUIElement_HubChallenge) },
		{ "GUIScreen_Title.friendList", typeof(GUIElement_HubFriendsPlayer) },
		{ "GUIScreen_Title.itemList", typeof(GUIElement_HubItemProgress) },
		{ "GUIScreen_Tutorials.pageDotList", typeof(GUIElement_HubTutorialsPageDot) },
	};

	static partial void AddGui(Context ctx)
	{
		GameObject root = ctx.SceneObject("GUI", typeof(UIRoot), typeof(UIPanel));
		GameObject cameraObject = new GameObject("GUICamera");
		cameraObject.transform.parent = root.transform;
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		UICamera uiCamera = cameraObject.AddComponent<UICamera>();

		GameObject screens = new GameObject("Screens");
		screens.transform.parent = root.transform;
		GUIScreenManager screenManager = screens.AddComponent<GUIScreenManager>();
		screenManager.uiCamera = uiCamera;
		Type[] kinds = typeof(GUIScreen).Assembly.GetTypes()
			.Where(t => !t.IsAbstract && (t.IsSubclassOf(typeof(GUIScreen)) || t.IsSubclassOf(typeof(GUIPiece))))
			.OrderBy(t => t.Name).ToArray();
		// Screens and pieces awake with the scene, as in Unity; the manager and the pieces deactivate the unused ones.
		foreach (Type kind in kinds)
		{
			GameObject go = new GameObject(kind.Name);
			go.transform.parent = screens.transform;
			go.AddComponent(kind);
		}
		AddShopTabs(screens.transform.Find("GUIScreen_HubShop").GetComponent<GUIScreen_HubShop>(), ctx);
		AddNoviceAward(screens.transform.Find("GUIPiece_NoviceAward").GetComponent<GUIPiece_NoviceAward>(), ctx);
		AddSupport(screens.transform.Find("GUIScreen_HubSupport").GetComponent<GUIScreen_HubSupport>());
		// The title shows the game's version.
		GameObject versionLabel = new GameObject("GUIVersionLabel");
		versionLabel.transform.parent = screens.transform.Find("GUIScreen_Title");
		versionLabel.AddComponent<GUIVersionLabel>();
		screenManager.initialScreen = screens.transform.Find("GUIScreen_TitleLoad").GetComponent<GUIScreen>();

		ctx.ManagerPrefabs.Add(ctx.Prefab("ScreenTransitionManager", typeof(ScreenTransitionManager)));

		// What the GUI loads by path: the pay popup, an effect and the pictures of the third-party pay page.
		Resources.HostRegister("Yodo1Extend/Yodo1AndroidPay1", ctx.Prefab("Yodo1AndroidPay1", typeof(Yodo1AndroidPay)));
		Resources.HostRegister("FX/FX_Burst_Ring", ctx.Prefab("FX_Burst_Ring"));
		foreach (string texture in new[] { "valdedor_gui_bulabula_background", "valdedor_gui_bulabula_des", "valdedor_gui_bulabula_des1", "valdedor_gui_bulabula_des2" })
		{
			Resources.HostRegister("Texture/" + texture, ctx.Placeholder<Texture2D>(texture));
		}
	}

	/// <summary>The shop's tabs: one an item set of ItemManager (the world's prefabs), the packs bought with money as products.</summary>
	static void AddShopTabs(GUIScreen_HubShop shop, Context ctx)
	{
		List<GUIScreen_HubShop.Tab> tabs = new List<GUIScreen_HubShop.Tab>();
		foreach (ItemSet itemSet in ctx.PrefabRoot.GetComponentsInChildren<ItemSet>(true))
		{
			GUIScreen_HubShop.Tab tab = new GUIScreen_HubShop.Tab();
			tab.title = "SHOP_TAB_" + itemSet.name.ToUpperInvariant();
			tab.itemSetNames = new[] { itemSet.name };
			tab.isProductTab = itemSet.name == "pack";
			tab.button = (GUIElement_ShopTab)Placeholder(typeof(GUIElement_ShopTab), itemSet.name + "Tab", shop.transform);
			// A tab is its own button, tapped by the tab's name.
			tab.button.button = tab.button.gameObject.AddComponent<GUIButton>();
			FillPlaceholders(tab.button, 1);
			FillPlaceholders(tab.button.button, 1);
			tabs.Add(tab);
		}
		shop.tabs = tabs.ToArray();
	}

	/// <summary>The seven days of the novice award: coins, tokens and boosters of ItemManager.</summary>
	static void AddNoviceAward(GUIPiece_NoviceAward piece, Context ctx)
	{
		string[] ids = { "coins", "token", "Item_Booster_SuperBlueBoost", "coins", "token", "Item_Booster_CoinMagnet", "coins" };
		int[] counts = { 100, 5, 1, 300, 10, 2, 1000 };
		Item[] items = ctx.PrefabRoot.GetComponentsInChildren<Item>(true);
		piece.rewards = new SevenReward[ids.Length];
		for (int i = 0; i < ids.Length; ++i)
		{
			SevenReward reward = (SevenReward)Placeholder(typeof(SevenReward), "day" + (i + 1), piece.transform);
			reward.rewardId = ids[i];
			reward.rewardCount = counts[i];
			reward.item = items.FirstOrDefault(item => item.name == ids[i]);
			reward.IconName = ids[i];
			piece.rewards[i] = reward;
		}
	}

	/// <summary>The support screen's ticket categories, and its body field telling the screen of each change.</summary>
	static void AddSupport(GUIScreen_HubSupport support)
	{
		string[] names = { "general", "billing", "bug" };
		support.categories = names.Select(n => new GUIScreen_HubSupport.Category { name = n, text = "SUPPORT_CATEGORY_" + n.ToUpperInvariant() }).ToArray();
		support.bodyInput = (UIInput)Placeholder(typeof(UIInput), "bodyInput", support.transform);
		EventDelegate.Add(support.bodyInput.onChange, support.OnBodyChanged);
	}

	/// <summary>What each prefab reference (a placeholder named after its field) shows, as its owners' GetInstance calls name it.</summary>
	static readonly Dictionary<string, Type> s_prefabReferences = new Dictionary<string, Type>
	{
		{ "leaderboardRef", typeof(GUILeaderboard) },
		{ "starRef", typeof(GUIElement_CommonStar) },
		{ "itemListStarRef", typeof(GUIElement_CommonStar) },
		{ "newObject", typeof(GUINewSticker) },
	};

	/// <summary>The component each object template (a placeholder named after its field) carries, as its cloners read it.</summary>
	static readonly Dictionary<string, Type> s_objectTemplates = new Dictionary<string, Type>
	{
		{ "buttonSrc", typeof(Title_Button) },
		{ "TitleButton", typeof(Title_Button) },
		{ "m_giftButtonObject", typeof(Title_Button) },
		{ "missionTryLabelPrefab", typeof(MissionTryCountLabel) },
	};

	/// <summary>
	/// Once the placeholders are in: gives each element list of the scene (the screens', and the element kinds' own
	/// lists) its element template, and each prefab reference its prefab.
	/// </summary>
	static void AddGuiTemplates(Context ctx)
	{
		Dictionary<Type, GameObject> templates = new Dictionary<Type, GameObject>();
		List<Component> owners = ctx.SceneRoot.GetComponentsInChildren<MonoBehaviour>(true).Cast<Component>().ToList();
		foreach (GUIScreen screen in ctx.SceneRoot.GetComponentsInChildren<GUIScreen>(true))
		{
			// A screen's main transitions are among those it shows on opening.
			FieldInfo main = screen.GetType().GetField("mainTransitions");
			if (main != null && main.FieldType == typeof(GUITransition[]))
			{
				screen.transitions = screen.transitions.Concat((GUITransition[])main.GetValue(screen)).ToArray();
			}
		}
		// The game over's advert and reward panels, whose buttons it binds on each opening and which it only ever
		// hides, are among those it shows on opening.
		GUIScreen_GameOver gameOver = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_GameOver>(true)[0];
		gameOver.transitions = gameOver.transitions.Concat(new[] { gameOver.adTransition, gameOver.RewardTransition }).ToArray();
		// The photo screen's touch interaction has the two drag profiles the screen names.
		GUIScreen_GamePhoto photo = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_GamePhoto>(true)[0];
		GUITouchInteraction.DragSettings rotate = photo.touchInteraction.dragSettings[0];
		rotate.name = photo.touchSettingsRotate;
		GUITouchInteraction.DragSettings pan = new GUITouchInteraction.DragSettings();
		FillPlaceholders(pan, photo.transform, true, 1, "");
		pan.name = photo.touchSettingsPan;
		photo.touchInteraction.dragSettings.Add(pan);
		// A blank comment bag's message is a term named after the bag, as the remarks' labels show it.
		foreach (CommentMessageBag bag in ctx.SceneRoot.GetComponentsInChildren<CommentMessageBag>(true).Concat(ctx.PrefabRoot.GetComponentsInChildren<CommentMessageBag>(true)))
		{
			bag.chains.ForEach(chain => chain.messages.ForEach(message => message.text = message.text ?? bag.name));
		}
		// The title's settings, profile and challenge buttons toggle their sub-panels open and closed; its general
		// settings' switches are toggles the screen reads after each click.
		GUIScreen_Title title = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_Title>(true)[0];
		GUIScreen_Title.GeneralSettings general = title.generalSettings;
		foreach (GUIButton toggle in new[] { title.settingsButton, title.profileButton, title.challengeButton, general.showChallengesButton, general.automaticPhotosButton, general.highQualityPhotosButton, general.musicButton, general.sfxButton })
		{
			toggle.toggleMode = GUIButton.ToggleMode.Toggle;
		}
		// The lengths of a replay, in seconds, that the photo screen's duration button steps through.
		photo.videoDurations = new int[] { 5, 10, 15 };
		// The redeem panel's code field: a tap selects it (its collider comes with every input's, below) and the label shows the code typed into it.
		title.cdKey.cdkeyLabel.gameObject.AddComponent<UIInput>().label = title.cdKey.cdkeyLabel;
		// One button for each language the localization manager has fonts for.
		title.languages.languageButtons = ctx.PrefabRoot.GetComponentsInChildren<LocManager>(true)[0].fontMap.Select(font => new GUIScreen_Title.LanguageButtonData
		{
			languageName = font.languageName,
			languageButton = (GUIButton)Placeholder(typeof(GUIButton), "languages." + font.languageName.Split(' ')[0], title.languages.transition.transform)
		}).ToArray();
		Array.ForEach(title.languages.languageButtons, language => FillPlaceholders(language.languageButton, 1));
		foreach (Transform placeholder in ctx.SceneRoot.GetComponentsInChildren<Transform>(true))
		{
			Type carried;
			if (s_objectTemplates.TryGetValue(placeholder.name.Substring(placeholder.name.LastIndexOf('.') + 1), out carried) && placeholder.gameObject.GetComponent(carried) == null)
			{
				FillPlaceholders(placeholder.gameObject.AddComponent(carried), 0);
			}
		}
		Func<Type, GameObject> template = kind =>
		{
			GameObject prefab;
			if (!templates.TryGetValue(kind, out prefab))
			{
				prefab = ctx.Prefab(kind.Name, kind);
				if (kind == typeof(GUIElement_HubNetLobbyPlayer) || kind == typeof(GUIElement_GameNetPlayerPoints))
				{
					// A versus player's slot (lobby, in-game points) shows what the player says in its own speech bubble.
					prefab.AddComponent<GUISpeechBubble>();
				}
				templates[kind] = prefab;
				FillPlaceholders(prefab);
				owners.AddRange(prefab.GetComponentsInChildren<MonoBehaviour>(true));
				if (kind == typeof(GUIElement_HubSupportCategory))
				{
					// A support category is its own button, tapped by the category's name.
					GUIElement_HubSupportCategory category = prefab.GetComponent<GUIElement_HubSupportCategory>();
					category.button = prefab.AddComponent<GUIButton>();
					FillPlaceholders(category.button, 1);
				}
			}
			return prefab;
		};
		for (int i = 0; i < owners.Count; ++i)
		{
			Component owner = owners[i];
			// A list is the owner's own or sits in one of its [Serializable] parts (a screen's tab), named after the owner.
			var lists = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).SelectMany(f => IsSerializablePart(f.FieldType) && f.GetValue(owner) != null
				? f.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(p => Tuple.Create(f.GetValue(owner), p, f.DeclaringType.Name))
				: new[] { Tuple.Create((object)owner, f, f.DeclaringType.Name) });
			foreach (var entry in lists)
			{
				FieldInfo field = entry.Item2;
				Type element;
				if (field.FieldType != typeof(GUIElementList) || !s_listElements.TryGetValue(entry.Item3 + "." + field.Name, out element))
				{
					continue;
				}
				GUIElementList list = (GUIElementList)field.GetValue(entry.Item1);
				if (list == null)
				{
					GameObject go = new GameObject(field.Name);
					go.transform.parent = owner.transform;
					list = go.AddComponent<GUIElementList>();
					field.SetValue(entry.Item1, list);
				}
				list.elementTemplate = template(element);
			}
			PrefabReference reference = owner as PrefabReference;
			Type shown;
			if (reference != null && reference.prefab == null && s_prefabReferences.TryGetValue(reference.name.Substring(reference.name.LastIndexOf('.') + 1), out shown))
			{
				reference.prefab = template(shown);
			}
		}
		// An event's tabs are toggles the screen reads after each click; its leaderboards tab shows its board of all
		// players on the server.
		GUIScreen_HubEventMissions events = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_HubEventMissions>(true)[0];
		Array.ForEach(new GUIScreen_HubEventMissions.Tab[] { events.infoTab, events.ratingTab, events.leaderboardsTab }, tab => tab.button.toggleMode = GUIButton.ToggleMode.Toggle);
		events.leaderboardsTab.leaderboardRef.GetInstance<GUILeaderboard>().LeaderboardScope = LeaderboardScope.Global;
		// So are the map's tabs, and the switches of the settings, the lobby and the photo screen that their click
		// handlers read.
		GUIPiece_HubMission map = ctx.SceneRoot.GetComponentsInChildren<GUIPiece_HubMission>(true)[0];
		Array.ForEach(new GUIPiece_HubMission.Tab[] { map.infoTab, map.startingMountsTab, map.ratingTab, map.leaderboardsTab }, tab => tab.button.toggleMode = GUIButton.ToggleMode.Toggle);
		GUIScreen_HubSettings.GeneralSettingsTab settings = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_HubSettings>(true)[0].generalSettingsTab;
		GUIButton versusMusic = ctx.SceneRoot.GetComponentsInChildren<GUIScreen_HubVersus>(true)[0].musicButton;
		Array.ForEach(new[] { settings.musicButton, settings.sfxButton, settings.automaticPhotosButton, versusMusic, photo.videoMicButton }, toggle => toggle.toggleMode = GUIButton.ToggleMode.Toggle);
		// An input field takes a tap through its collider, as NGUI needs.
		foreach (UIInput input in ctx.SceneRoot.GetComponentsInChildren<UIInput>(true).Concat(ctx.PrefabRoot.GetComponentsInChildren<UIInput>(true)))
		{
			if (input.GetComponent<Collider>() == null)
			{
				input.gameObject.AddComponent<BoxCollider>();
			}
		}
	}
}
