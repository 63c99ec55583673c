/*
 * The meta part of the boot scene, as the scene and its prefabs would hold it: the managers of
 * missions, items, challenges, ranks, tutorials, the save game, leaderboards and the commentator
 * (as GameManager manager prefabs), and the data their jobs read: the main missions of each kind
 * with medals, challenges and starting mounts, the credits, event and multiplayer missions, the
 * item sets with their items and costs, rank descriptors with rewards, and tutorial page sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class BootScene
{
	static partial void AddMeta(Context ctx)
	{
		StartingMount defaultMount = FirstPrefab<StartingMount>(ctx);
		Player secondChancePlayer = FirstPrefab<Player_SecondChance>(ctx);

		// Items -------------------------------------------------------------------------------
		GameObject itemManagerObject = ctx.Prefab("ItemManager", typeof(ItemManager));
		ItemManager itemManager = itemManagerObject.GetComponent<ItemManager>();
		itemManager.shopValueTable = new TextAsset();
		itemManager.shopValueTable.name = "ShopValues";
		itemManager.shopValueTable.text = ShopValueTable;

		ItemSet avatars = AddItemSet(itemManager, "avatar", true);
		ItemSet costumes = AddItemSet(itemManager, "costume", true);
		ItemSet scarves = AddItemSet(itemManager, "scarf", true);
		ItemSet equipment = AddItemSet(itemManager, "equipment", true);
		ItemSet vehicles = AddItemSet(itemManager, "vehicle", true);
		ItemSet boosters = AddItemSet(itemManager, "booster", false);
		ItemSet packs = AddItemSet(itemManager, "pack", false);
		ItemSet gifts = AddItemSet(itemManager, "gift", false);
		ItemSet collections = AddItemSet(itemManager, "collection", false);
		ItemSet challengeStars = AddItemSet(itemManager, "challenge_star", false);

		Item_Costume costumeDefault = AddItem<Item_Costume>(ctx, costumes, "Item_Costume_Default", 0, 0);
		costumeDefault.imageName = "costume_default";
		Item_Costume costumePenguin = AddItem<Item_Costume>(ctx, costumes, "Item_Costume_Penguin", 500, 0);
		costumePenguin.imageName = "costume_penguin";

		AddItem<Item>(ctx, avatars, "Item_Avatar_Default", 0, 0);
		Item avatarPenguin = AddItem<Item>(ctx, avatars, "Item_Avatar_Penguin", 0, 0);
		avatarPenguin.requirements.item = costumePenguin;

		AddItem<Item>(ctx, scarves, "Item_Scarf_Default", 0, 0);
		AddItem<Item>(ctx, scarves, "Item_Scarf_Red", 200, 0);

		Item_Equipment skis = AddItem<Item_Equipment>(ctx, equipment, "Item_Equipment_Skis", 0, 0);
		skis.modelBooleanName = "ski";
		Item_Equipment snowboard = AddItem<Item_Equipment>(ctx, equipment, "Item_Equipment_Snowboard", 0, 20);
		snowboard.modelBooleanName = "snowboard";
		snowboard.challenges.Add(AddTrickChallenge(ctx, "Challenge_Snowboard_Tricks", 5, "CHALLENGE_TRICKS"));

		Item sled = AddItem<Item>(ctx, vehicles, "Item_Vehicle_Sled", 0, 0);
		Item yak = AddItem<Item>(ctx, vehicles, "Item_Vehicle_Yak", 1000, 0);

		Item_Booster superBlue = AddItem<Item_Booster>(ctx, boosters, "Item_Booster_SuperBlueBoost", 300, 0);
		Item_Booster coinMagnet = AddItem<Item_Booster>(ctx, boosters, "Item_Booster_CoinMagnet", 200, 0);
		Item_Booster secondChance = AddItem<Item_Booster>(ctx, boosters, "Item_Booster_SecondChance", 0, 5);
		secondChance.playerPrefab = secondChancePlayer;

		Item_CoinPack coinPack1 = AddItem<Item_CoinPack>(ctx, packs, "Item_Product_CoinPack1", 0, 0);
		coinPack1.moneyCost = 6f;
		coinPack1.productId = "product_coin_1";
		coinPack1.coinCount = 1000;
		Item_CoinPack coinPack2 = AddItem<Item_CoinPack>(ctx, packs, "Item_Product_CoinPack2", 0, 0);
		coinPack2.moneyCost = 30f;
		coinPack2.productId = "product_coin_2";
		coinPack2.coinCount = 6000;
		Item_TokenPack tokenPack = AddItem<Item_TokenPack>(ctx, packs, "Item_Product_TokenPack1", 0, 0);
		tokenPack.moneyCost = 6f;
		tokenPack.productId = "product_token_1";
		tokenPack.tokenCount = 60;
		Item_Product_Func relive = AddItem<Item_Product_Func>(ctx, packs, "Item_Product_Func_relive_2", 0, 10);
		relive.moneyCost = 2f;
		relive.productId = Item_Product_Func.PRODUCT_FUNC_RELIVE;

		Item_Product_Gift freshGift = AddItem<Item_Product_Gift>(ctx, gifts, "Item_Gift_Fresh", 0, 0);
		freshGift.moneyCost = 1f;
		freshGift.productId = "product_gift_fresh";
		freshGift.Order = 1;
		Item_Product_Gift dailyGift = AddItem<Item_Product_Gift>(ctx, gifts, "Item_Gift_Daily", 0, 0);
		dailyGift.moneyCost = 6f;
		dailyGift.productId = "product_gift_daily";
		dailyGift.Order = 2;
		Item_Product_Gift welfareGift = AddItem<Item_Product_Gift>(ctx, gifts, "Item_Gift_Welfare", 0, 0);
		welfareGift.BuyMultiTimes = true;
		welfareGift.Order = 3;

		AddItem<Item_Collection>(ctx, collections, "Item_Collection_Stamps", 100, 0);
		Item_ChallengeStar challengeStar = AddItem<Item_ChallengeStar>(ctx, challengeStars, "Item_ChallengeStar_1", 0, 0);
		challengeStar.moneyCost = 1f;
		challengeStar.productId = "product_challenge_star_1";

		// Worn items that change a run: each starts it with its modifier; the ghost costume's suit watches the
		// equipped costume itself, beside the item manager.
		AddModifier<Modifier_PlayerWukong>(ctx, AddItem<Item_Costume>(ctx, costumes, "Item_Costume_Wukong", 100, 0));
		AddModifier<Modifier_Fuwa>(ctx, AddItem<Item_Costume>(ctx, costumes, "Item_Costume_Fuwa", 100, 0));
		AddModifier<Modifier_Lantern>(ctx, AddItem<Item>(ctx, scarves, "Item_Scarf_Lantern", 100, 0));
		AddModifier<Modifier_Ignition>(ctx, AddItem<Item>(ctx, scarves, "Item_Scarf_Flame", 100, 0));
		AddItem<Item_Costume>(ctx, costumes, "Item_Costume_Ghost", 100, 0);
		EquipmentSuit_TrickGhost ghostSuit = AddChild<EquipmentSuit_TrickGhost>(itemManagerObject, "EquipmentSuit_TrickGhost");
		ghostSuit.costumeItemName = "Item_Costume_Ghost";
		ghostSuit.ghostPrefab = ctx.PrefabRoot.transform.Find("Ghost").GetComponent<GhostBehaviour>();

		// Missions ----------------------------------------------------------------------------
		List<StartingMount> mounts = new List<StartingMount>();
		if(defaultMount != null)
		{
			mounts.Add(defaultMount);
		}
		StartingMount penguinMount = ctx.Prefab("StartingMount_Penguin", typeof(StartingMount)).GetComponent<StartingMount>();
		penguinMount.playerPrefab = Array.Find(ctx.PrefabRoot.GetComponentsInChildren<Player_Mounted>(true), p => p.name == "Player_Penguin");
		penguinMount.displayName = "Penguin";
		penguinMount.playerAttachments = new Attachment[0];
		penguinMount.excludeTitleSpawnParams = new List<SpawnParams>();
		mounts.Add(penguinMount);

		Mission_Escape escape = AddMission<Mission_Escape>(ctx, "Mission_Main_PenguinPeaks", 0, defaultMount, mounts);
		escape.challenges.Add(AddTrickChallenge(ctx, "Challenge_PenguinPeaks_Tricks", 3, "CHALLENGE_TRICKS"));
		escape.challenges.Add(AddTimeChallenge<Challenge_TravelTime>(ctx, "Challenge_PenguinPeaks_Travel", 30, "CHALLENGE_TRAVEL"));
		escape.challenges.Add(AddCountChallenge<Challenge_Tumble>(ctx, "Challenge_PenguinPeaks_Tumble", 2, "CHALLENGE_TUMBLE"));
		// The challenges on what the run meets: crashes, the avalanche, graves and their ghosts, coals, towers,
		// windmills, yetis, dragons, boost pads and pylons.
		Challenge_Piledrive piledrive = AddCountChallenge<Challenge_Piledrive>(ctx, "Challenge_PenguinPeaks_Piledrive", 1, "CHALLENGE_PILEDRIVE");
		piledrive.piledriveRequirements = new Challenge_Piledrive.PiledriveRequirements();
		piledrive.piledriveRequirements.materials = new PhysicsMaterial2D[0];
		escape.challenges.Add(piledrive);
		Challenge_RideAvalanche rideAvalanche = AddCountChallenge<Challenge_RideAvalanche>(ctx, "Challenge_PenguinPeaks_RideAvalanche", 1, "CHALLENGE_RIDE_AVALANCHE");
		rideAvalanche.rideAvalancheRequirements = new Challenge_RideAvalanche.RideAvalancheRequirements();
		escape.challenges.Add(rideAvalanche);
		Challenge_SpawnGhost spawnGhost = AddCountChallenge<Challenge_SpawnGhost>(ctx, "Challenge_PenguinPeaks_SpawnGhost", 1, "CHALLENGE_SPAWN_GHOST");
		spawnGhost.spawnGhostRequirements = new Challenge_SpawnGhost.SpawnGhostRequirements();
		escape.challenges.Add(spawnGhost);
		Challenge_TakeDamage takeDamage = AddCountChallenge<Challenge_TakeDamage>(ctx, "Challenge_PenguinPeaks_TakeDamage", 3, "CHALLENGE_TAKE_DAMAGE");
		takeDamage.takeDamageRequirements = new Challenge_TakeDamage.TakeDamageRequirements();
		takeDamage.takeDamageRequirements.previousPlayerCategories = new string[0];
		takeDamage.takeDamageRequirements.playerCategories = new string[0];
		escape.challenges.Add(takeDamage);
		Challenge_TouchCollision touchCoals = AddCountChallenge<Challenge_TouchCollision>(ctx, "Challenge_PenguinPeaks_TouchCoals", 1, "CHALLENGE_TOUCH_COLLISION");
		touchCoals.physicsMaterial = ctx.PrefabRoot.transform.Find("BurnCoals").GetComponent<Collider2D>().sharedMaterial;
		escape.challenges.Add(touchCoals);
		Challenge_TriggerDestroy triggerDestroy = AddCountChallenge<Challenge_TriggerDestroy>(ctx, "Challenge_PenguinPeaks_TriggerDestroy", 1, "CHALLENGE_TRIGGER_DESTROY");
		triggerDestroy.triggerDestroyRequirements = new Challenge_TriggerDestroy.TriggerDestroyRequirements();
		triggerDestroy.triggerDestroyRequirements.triggerCategory = "tower";
		escape.challenges.Add(triggerDestroy);
		Challenge_TriggerEffect triggerEffect = AddCountChallenge<Challenge_TriggerEffect>(ctx, "Challenge_PenguinPeaks_TriggerEffect", 1, "CHALLENGE_TRIGGER_EFFECT");
		triggerEffect.triggerEffectRequirements = new Challenge_TriggerEffect.TriggerEffectRequirements();
		triggerEffect.triggerEffectRequirements.effectCategory = "windmill";
		escape.challenges.Add(triggerEffect);
		Challenge_TriggerPass triggerPass = AddCountChallenge<Challenge_TriggerPass>(ctx, "Challenge_PenguinPeaks_TriggerPass", 1, "CHALLENGE_TRIGGER_PASS");
		triggerPass.triggerPassRequirements = new Challenge_TriggerPass.TriggerPassRequirements();
		triggerPass.triggerPassRequirements.interactionCategory = "yeti";
		escape.challenges.Add(triggerPass);
		Challenge_TriggerTumble triggerTumble = AddCountChallenge<Challenge_TriggerTumble>(ctx, "Challenge_PenguinPeaks_TriggerTumble", 1, "CHALLENGE_TRIGGER_TUMBLE");
		triggerTumble.triggerTumbleRequirements = new Challenge_TriggerTumble.TriggerTumbleRequirements();
		triggerTumble.triggerTumbleRequirements.interactionCategory = "dragon";
		escape.challenges.Add(triggerTumble);
		escape.challenges.Add(AddTimeChallenge<Challenge_TumbleTime>(ctx, "Challenge_PenguinPeaks_TumbleTime", 3, "CHALLENGE_TUMBLE_TIME"));
		Challenge_UseBoostTrigger useBoost = AddCountChallenge<Challenge_UseBoostTrigger>(ctx, "Challenge_PenguinPeaks_UseBoostTrigger", 1, "CHALLENGE_USE_BOOST_TRIGGER");
		useBoost.boostTriggerRequirements = new Challenge_UseBoostTrigger.BoostTriggerRequirements();
		useBoost.boostTriggerRequirements.attachmentCategories = new string[0];
		escape.challenges.Add(useBoost);
		Challenge_ZapCount zapCount = AddCountChallenge<Challenge_ZapCount>(ctx, "Challenge_PenguinPeaks_ZapCount", 2, "CHALLENGE_ZAP_COUNT");
		zapCount.zapRequirements = new Challenge_ZapCount.ZapRequirements();
		escape.challenges.Add(zapCount);
		Challenge_ZapTime zapTime = AddTimeChallenge<Challenge_ZapTime>(ctx, "Challenge_PenguinPeaks_ZapTime", 2, "CHALLENGE_ZAP_TIME");
		zapTime.zapRequirements = new Challenge_ZapTime.ZapRequirements();
		escape.challenges.Add(zapTime);
		escape.secondChanceBoosters.Add(secondChance);
		escape.startingBoosters.Add(superBlue);
		escape.startingBoosters.Add(coinMagnet);
		AddStartingMount(escape, "StartingMount_Sled", 0, defaultMount, "vehicle");
		AddStartingMount(escape, "StartingMount_PenguinRide", 3, penguinMount, string.Empty);

		Mission_TimeTrial timeTrial = AddMission<Mission_TimeTrial>(ctx, "Mission_Main_JurassicLark", 1000, defaultMount, mounts);

		Mission_StuntAttack stuntAttack = AddMission<Mission_StuntAttack>(ctx, "Mission_Main_TwisterCanyon", 2000, defaultMount, mounts);

		Mission_DistanceChallenge distance = AddMission<Mission_DistanceChallenge>(ctx, "Mission_Main_MonsterMountain", 3000, defaultMount, mounts);
		distance.failChallenges = new Challenge[] { AddCountChallenge<Challenge_Tumble>(ctx, "Challenge_MonsterMountain_Fail", 1, "CHALLENGE_FAIL_TUMBLE") };

		Mission_TimeChallenge survival = AddMission<Mission_TimeChallenge>(ctx, "Mission_Main_NorthPole", 4000, defaultMount, mounts);
		survival.failChallenges = new Challenge[] { AddCountChallenge<Challenge_Tumble>(ctx, "Challenge_NorthPole_Fail", 1, "CHALLENGE_FAIL_TUMBLE") };

		Mission_ChallengeAttack challengeAttack = AddMission<Mission_ChallengeAttack>(ctx, "Mission_Event_1", 0, defaultMount, mounts);
		challengeAttack.tokensToPlay = 1;
		challengeAttack.challenges.Add(AddTrickChallenge(ctx, "Challenge_Attack_Tricks", 2, "CHALLENGE_TRICKS"));
		challengeAttack.challenges.Add(AddTimeChallenge<Challenge_TravelTime>(ctx, "Challenge_Attack_Travel", 10, "CHALLENGE_TRAVEL"));

		Mission_TimeTrial eventTimeTrial = AddMission<Mission_TimeTrial>(ctx, "Mission_Event_2", 0, defaultMount, mounts);
		eventTimeTrial.tokensToPlay = 1;

		Mission_Credits credits = AddMission<Mission_Credits>(ctx, "Mission_Credits", 0, defaultMount, mounts);
		Mission_Credits.Entry credit = new Mission_Credits.Entry();
		credit.prefab = ctx.Prefab("Credit_Team");
		credit.offset = 50;
		credits.entries = new Mission_Credits.Entry[] { credit };

		Mission_MultiplayerChallengeAttack multiplayerAttack = AddMission<Mission_MultiplayerChallengeAttack>(ctx, "Mission_Multiplayer_ChallengeAttack", 0, defaultMount, mounts);
		multiplayerAttack.speechOnPause = AddSpeechBag(multiplayerAttack.gameObject, "SpeechOnPause", "SPEECH_PAUSE");
		multiplayerAttack.challenges.Add(AddTrickChallenge(ctx, "Challenge_Multiplayer_Tricks", 3, "CHALLENGE_TRICKS"));
		multiplayerAttack.challenges.Add(AddCountChallenge<Challenge_Tumble>(ctx, "Challenge_Multiplayer_Tumble", 1, "CHALLENGE_TUMBLE"));
		multiplayerAttack.finalChallenge = AddTimeChallenge<Challenge_TravelTime>(ctx, "Challenge_Multiplayer_Final", 20, "CHALLENGE_TRAVEL");
		multiplayerAttack.challenges.Add(multiplayerAttack.finalChallenge);

		Mission_MultiplayerPointRush pointRush = AddMission<Mission_MultiplayerPointRush>(ctx, "Mission_Multiplayer_PointRush", 0, defaultMount, mounts);
		pointRush.speechOnPause = AddSpeechBag(pointRush.gameObject, "SpeechOnPause", "SPEECH_PAUSE");
		pointRush.losePointsEffect = ctx.Prefab("LosePointsEffect");

		GameObject missionManagerObject = ctx.Prefab("MissionManager", typeof(MissionManager));
		MissionManager missionManager = missionManagerObject.GetComponent<MissionManager>();
		missionManager.mainMissions = new List<Mission> { escape, timeTrial, stuntAttack, distance, survival };
		missionManager.eventMissions = new List<Mission> { challengeAttack, eventTimeTrial };
		missionManager.multiplayerMissions = new List<Mission_Multiplayer> { multiplayerAttack, pointRush };
		missionManager.creditsMission = credits;

		// Challenges, ranks, tutorials, comments ------------------------------------------------
		GameObject challengeManagerObject = ctx.Prefab("ChallengeManager", typeof(ChallengeManager));
		challengeManagerObject.GetComponent<ChallengeManager>().speechOnFirstToComplete = AddSpeechBag(challengeManagerObject, "SpeechOnFirstToComplete", "SPEECH_FIRST_TO_COMPLETE");

		GameObject rankManagerObject = ctx.Prefab("RankManager", typeof(RankManager));
		rankManagerObject.GetComponent<RankManager>().rankDescriptors = new RankManager.RankDescriptor[]
		{
			AddRank(rankManagerObject, "RANK_1", 3, AddReward<Reward_Coins>(rankManagerObject, "Reward_Rank1_Coins")),
			AddRank(rankManagerObject, "RANK_2", 3, AddReward<Reward_Tokens>(rankManagerObject, "Reward_Rank2_Tokens")),
			AddRank(rankManagerObject, "RANK_3", 4, AddBoosterReward(rankManagerObject, "Reward_Rank3_Booster", superBlue, 2)),
			AddRank(rankManagerObject, "RANK_4", 5, AddMaxComboReward(rankManagerObject, "Reward_Rank4_MaxCombo", 4)),
			AddRank(rankManagerObject, "RANK_5", 6, AddReward<Reward_Coins>(rankManagerObject, "Reward_Rank5_Coins"))
		};

		GameObject tutorialManagerObject = ctx.Prefab("TutorialManager", typeof(TutorialManager));
		tutorialManagerObject.GetComponent<TutorialManager>().pageSets = new List<TutorialManager.PageSet>
		{
			AddPageSet("Tutorial_Controls", Condition(true, -1, -1), Condition(false, -1, -1), "TUTORIAL_CONTROLS_1", "TUTORIAL_CONTROLS_2"),
			AddPageSet("Tutorial_Challenges", Condition(false, -1, 1), Condition(false, -1, -1), "TUTORIAL_CHALLENGES_1"),
			AddPageSet("Tutorial_Shop", Condition(false, 2, -1), Condition(false, -1, -1), "TUTORIAL_SHOP_1")
		};

		GameObject commentManagerObject = ctx.Prefab("CommentManager", typeof(CommentManager));
		AddComment<Comment_Die>(commentManagerObject, "Comment_Die", "COMMENT_DIE");
		AddComment<Comment_Backflip>(commentManagerObject, "Comment_Backflip", "COMMENT_BACKFLIP");
		AddComment<Comment_HoldToBackflip>(commentManagerObject, "Comment_HoldToBackflip", "COMMENT_HOLD_TO_BACKFLIP");
		AddComment<Comment_TapToJump>(commentManagerObject, "Comment_TapToJump", "COMMENT_TAP_TO_JUMP");
		AddComment<Comment_Booster>(commentManagerObject, "Comment_Booster", "COMMENT_BOOSTER");
		AddComment<Comment_Burn>(commentManagerObject, "Comment_Burn", "COMMENT_BURN");
		Comment_BurnOnBypass burnOnBypass = AddComment<Comment_BurnOnBypass>(commentManagerObject, "Comment_BurnOnBypass", "COMMENT_BURN_ON_BYPASS");
		burnOnBypass.playerCategories = new string[0];
		burnOnBypass.interactionCategories = new string[0];
		AddComment<Comment_Collect>(commentManagerObject, "Comment_Collect", "COMMENT_COLLECT");
		AddComment<Comment_Follow>(commentManagerObject, "Comment_Follow", "COMMENT_FOLLOW");
		AddComment<Comment_Freeze>(commentManagerObject, "Comment_Freeze", "COMMENT_FREEZE");
		AddComment<Comment_GhostHaunt>(commentManagerObject, "Comment_GhostHaunt", "COMMENT_GHOST_HAUNT");
		AddComment<Comment_Glide>(commentManagerObject, "Comment_Glide", "COMMENT_GLIDE");
		AddComment<Comment_HardLanding>(commentManagerObject, "Comment_HardLanding", "COMMENT_HARD_LANDING").categories = new List<string>();
		AddComment<Comment_HeightAboveGround>(commentManagerObject, "Comment_HeightAboveGround", "COMMENT_HEIGHT_ABOVE_GROUND");
		Comment_LineSlide lineSlide = AddComment<Comment_LineSlide>(commentManagerObject, "Comment_LineSlide", "COMMENT_LINE_SLIDE");
		lineSlide.playerCategories = new string[0];
		lineSlide.collisionHandlerCategories = new string[0];
		AddComment<Comment_LowGravity>(commentManagerObject, "Comment_LowGravity", "COMMENT_LOW_GRAVITY");
		AddComment<Comment_PressPowerupButton>(commentManagerObject, "Comment_PressPowerupButton", "COMMENT_PRESS_POWERUP_BUTTON");
		AddComment<Comment_RestoreGravity>(commentManagerObject, "Comment_RestoreGravity", "COMMENT_RESTORE_GRAVITY");
		Comment_TakeDamage takeDamageComment = AddComment<Comment_TakeDamage>(commentManagerObject, "Comment_TakeDamage", "COMMENT_TAKE_DAMAGE");
		takeDamageComment.previousPlayerCategories = new string[0];
		takeDamageComment.playerCategories = new string[0];
		AddComment<Comment_TapToRecover>(commentManagerObject, "Comment_TapToRecover", "COMMENT_TAP_TO_RECOVER");
		AddComment<Comment_Tired>(commentManagerObject, "Comment_Tired", "COMMENT_TIRED");
		AddComment<Comment_TrickShot>(commentManagerObject, "Comment_TrickShot", "COMMENT_TRICK_SHOT");
		AddComment<Comment_TriggerEffect>(commentManagerObject, "Comment_TriggerEffect", "COMMENT_TRIGGER_EFFECT").effectCategory = "windmill";

		// The save game is loaded first: every other manager reads it when it wakes.
		ctx.ManagerPrefabs.Insert(0, ctx.Prefab("SaveGameManager", typeof(SaveGameManager)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("LeaderboardManager", typeof(LeaderboardManager)));
		ctx.ManagerPrefabs.Add(itemManagerObject);
		ctx.ManagerPrefabs.Add(missionManagerObject);
		ctx.ManagerPrefabs.Add(challengeManagerObject);
		ctx.ManagerPrefabs.Add(rankManagerObject);
		ctx.ManagerPrefabs.Add(tutorialManagerObject);
		ctx.ManagerPrefabs.Add(commentManagerObject);
		ctx.ManagerPrefabs.Add(ctx.Prefab("Yodo1TutorialManager", typeof(Yodo1TutorialManager)));
		GameObject locManagerObject = ctx.Prefab("LocManager", typeof(LocManager));
		LocManager locManager = locManagerObject.GetComponent<LocManager>();
		locManager.fontReferences = FontSet(ctx, "Font");
		LocManager.LanguageFontData chinese = new LocManager.LanguageFontData();
		chinese.languageName = "Chinese (PRC)";
		chinese.fontOverrides = FontSet(ctx, "FontChinese");
		LocManager.LanguageFontData english = new LocManager.LanguageFontData();
		english.languageName = "English";
		english.fontOverrides = new LocManager.FontSet();
		locManager.fontMap = new LocManager.LanguageFontData[] { chinese, english };
		ctx.ManagerPrefabs.Add(locManagerObject);
	}

	/// <summary>
	/// The shop spreadsheet export (tab-separated): prices and contents of the money products.
	/// </summary>
	const string ShopValueTable =
		"KEY\tTYPE\tSORT_AND\tCOIN_AND\tTOKEN_AND\tRMB_AND\tGIFTORG_AND\tREWARDS_AND\tPRODUCTID_AND\n" +
		"Item_Product_CoinPack1\tpack\t1\t0\t0\t6\t0\t{\"coin\":1000}\tproduct_coin_1\n" +
		"Item_Product_CoinPack2\tpack\t2\t0\t0\t30\t0\t{\"coin\":6000}\tproduct_coin_2\n" +
		"Item_Product_TokenPack1\tpack\t3\t0\t0\t6\t0\t{\"token\":60}\tproduct_token_1\n" +
		"Item_Gift_Fresh\tgift\t1\t0\t0\t1\t6\t{\"coin\":2000,\"token\":20,\"Item_Booster_SuperBlueBoost\":2}\tproduct_gift_fresh\n" +
		"Item_Gift_Daily\tgift\t2\t0\t0\t6\t18\t{\"coin\":5000,\"Item_Booster_CoinMagnet\":3}\tproduct_gift_daily\n" +
		"Item_Gift_Welfare\tgift\t3\t0\t0\t0\t0\t{\"coin\":300}\t\n";

	static LocManager.FontSet FontSet(Context ctx, string prefix)
	{
		LocManager.FontSet fonts = new LocManager.FontSet();
		fonts.title = ctx.Placeholder<UIFont>(prefix + "Title");
		fonts.header = ctx.Placeholder<UIFont>(prefix + "Header");
		fonts.general = ctx.Placeholder<UIFont>(prefix + "General");
		fonts.button = ctx.Placeholder<UIFont>(prefix + "Button");
		fonts.name = ctx.Placeholder<UIFont>(prefix + "Name");
		fonts.numbers = ctx.Placeholder<UIFont>(prefix + "Numbers");
		fonts.numbersbmp = ctx.Placeholder<UIFont>(prefix + "NumbersBmp");
		return fonts;
	}

	static T FirstPrefab<T>(Context ctx) where T : Component
	{
		T[] found = ctx.PrefabRoot.GetComponentsInChildren<T>(true);
		return found.Length > 0 ? found[0] : null;
	}

	static ItemSet AddItemSet(ItemManager itemManager, string name, bool canEquip)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = itemManager.transform;
		ItemSet itemSet = go.AddComponent<ItemSet>();
		itemSet.canEquip = canEquip;
		itemManager.itemSets.Add(itemSet);
		return itemSet;
	}

	static T AddItem<T>(Context ctx, ItemSet itemSet, string name, int coinCost, int tokenCost) where T : Item
	{
		T item = ctx.Prefab(name, typeof(T)).GetComponent<T>();
		item.displayName = name.ToUpperInvariant();
		item.iconName = name.ToLowerInvariant();
		item.coinCost = coinCost;
		item.tokenCost = tokenCost;
		itemSet.itemsList.Add(item);
		return item;
	}

	static void AddModifier<T>(Context ctx, Item item) where T : Modifier
	{
		T modifier = ctx.Prefab(item.name + "_" + typeof(T).Name, typeof(T)).GetComponent<T>();
		item.modifiers.Add(modifier);
	}

	static T AddMission<T>(Context ctx, string name, int coinCost, StartingMount defaultMount, List<StartingMount> mounts) where T : Mission
	{
		T mission = ctx.Prefab(name, typeof(T)).GetComponent<T>();
		mission.displayName = name.ToUpperInvariant();
		mission.description = name.ToUpperInvariant() + "_DESCRIPTION";
		mission.iconName = name.ToLowerInvariant();
		mission.imageName = name.ToLowerInvariant();
		mission.coinCost = coinCost;
		mission.transitionName = "default";
		mission.mapCameraNode = name;
		mission.defaultStartingMount = defaultMount;
		mission.startingMountPrefabs = new List<StartingMount>(mounts);
		mission.musicTracks.Add(AddChild<MusicTrack>(mission.gameObject, name + "_Music"));

		Mission_Singleplayer singleplayer = mission as Mission_Singleplayer;
		if(singleplayer != null)
		{
			AddMedal(mission, "Medal_Bronze", 1000, 1);
			AddMedal(mission, "Medal_Silver", 5000, 1);
			AddMedal(mission, "Medal_Gold", 10000, 1);
		}
		return mission;
	}

	static void AddMedal(Mission mission, string name, int score, int stars)
	{
		MissionMedal medal = AddChild<MissionMedal>(mission.gameObject, name);
		medal.mission = mission;
		medal.score = score;
		medal.iconName = name.ToLowerInvariant();
		medal.description = name.ToUpperInvariant();
		medal.rewardStars = stars;
		mission.medals.Add(medal);
	}

	static void AddStartingMount(Mission mission, string name, int requiredStars, StartingMount mount, string itemSetName)
	{
		MissionStartingMount startingMount = AddChild<MissionStartingMount>(mission.gameObject, name);
		startingMount.mission = mission;
		startingMount.requiredStars = requiredStars;
		startingMount.startingMountName = mount != null ? mount.name : string.Empty;
		startingMount.itemSetName = itemSetName;
		startingMount.displayName = name.ToUpperInvariant();
		startingMount.iconName = name.ToLowerInvariant();
		mission.startingMounts.Add(startingMount);
	}

	static Challenge_Trick AddTrickChallenge(Context ctx, string name, int count, string description)
	{
		Challenge_Trick challenge = AddCountChallenge<Challenge_Trick>(ctx, name, count, description);
		challenge.trickRequirements = new Challenge_Trick.TrickRequirements();
		challenge.trickRequirements.attachmentCategories = new string[0];
		return challenge;
	}

	static T AddCountChallenge<T>(Context ctx, string name, int count, string description) where T : Challenge_Count
	{
		T challenge = AddChallenge<T>(ctx, name, description);
		challenge.countRequirements = new Challenge_Count.CountRequirements();
		challenge.countRequirements.count = count;
		return challenge;
	}

	static T AddTimeChallenge<T>(Context ctx, string name, int seconds, string description) where T : Challenge_Time
	{
		T challenge = AddChallenge<T>(ctx, name, description);
		challenge.timeRequirements = new Challenge_Time.TimeRequirements();
		challenge.timeRequirements.time = seconds;
		Challenge_TravelTime travel = challenge as Challenge_TravelTime;
		if(travel != null)
		{
			travel.playerCategory = "skier";
		}
		return challenge;
	}

	static T AddChallenge<T>(Context ctx, string name, string description) where T : Challenge
	{
		T challenge = ctx.Prefab(name, typeof(T)).GetComponent<T>();
		challenge.iconName = name.ToLowerInvariant();
		challenge.description = description;
		return challenge;
	}

	static SpeechBag AddSpeechBag(GameObject parent, string name, string line)
	{
		SpeechBag bag = AddChild<SpeechBag>(parent, name);
		bag.speechLines = new string[] { line };
		return bag;
	}

	static RankManager.RankDescriptor AddRank(GameObject rankManager, string name, int stars, Reward reward)
	{
		RankManager.RankDescriptor rank = new RankManager.RankDescriptor();
		rank.name = name;
		rank.starsToComplete = stars;
		rank.rewards = new Reward[] { reward };
		return rank;
	}

	static T AddReward<T>(GameObject parent, string name) where T : Reward
	{
		T reward = AddChild<T>(parent, name);
		reward.iconName = name.ToLowerInvariant();
		return reward;
	}

	static Reward AddBoosterReward(GameObject parent, string name, Item_Booster booster, int count)
	{
		Reward_Booster reward = AddReward<Reward_Booster>(parent, name);
		reward.boosterItem = booster;
		reward.boosterCount = count;
		return reward;
	}

	static Reward AddMaxComboReward(GameObject parent, string name, int maxCombo)
	{
		Reward_MaxCombo reward = AddReward<Reward_MaxCombo>(parent, name);
		reward.maxCombo = maxCombo;
		return reward;
	}

	static TutorialCondition Condition(bool alwaysShow, int minRank, int minStarCount)
	{
		TutorialCondition condition = new TutorialCondition();
		condition.alwaysShow = alwaysShow;
		condition.minRank = minRank;
		condition.minStarCount = minStarCount;
		condition.equippedItems = new List<Item>();
		condition.ownedItems = new List<Item>();
		condition.canBuyItems = new List<Item>();
		condition.completedChallenges = new List<Challenge>();
		condition.missionStartingMounts = new List<Mission>();
		return condition;
	}

	static TutorialManager.PageSet AddPageSet(string name, TutorialCondition condition, TutorialCondition skipCondition, params string[] pageTerms)
	{
		TutorialManager.PageSet pageSet = new TutorialManager.PageSet();
		pageSet.name = name;
		pageSet.condition = condition;
		pageSet.skipCondition = skipCondition;
		pageSet.pages = Array.ConvertAll(pageTerms, term =>
		{
			TutorialManager.Page page = new TutorialManager.Page();
			page.textureName = term.ToLowerInvariant();
			page.description = term;
			page.gamepadDescription = term;
			page.buttonAction = TutorialButtonAction.NoButton;
			page.commentMessages = new CommentMessage[0];
			return page;
		});
		return pageSet;
	}

	static T AddComment<T>(GameObject commentManager, string name, string text) where T : Comment
	{
		T comment = AddChild<T>(commentManager, name);
		CommentMessage message = new CommentMessage();
		message.text = text;
		message.expression = CommentExpression.Talk_Blink;
		comment.messages.Add(message);
		return comment;
	}

	static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}
}
