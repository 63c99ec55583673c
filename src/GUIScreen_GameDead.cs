/*
 * Runs the death screen. On opening, a per-frame state machine slows the game's "game_dead" time
 * scale and then runs a countdown during which the player may revive. After that it speeds time
 * back up and tells the mission the screen is finished. The player can revive by paying tokens, by
 * watching a rewarded video, or through the buy-button flow, which picks a free revive, a token
 * revive below a score limit, or a store purchase. All paths share the state machine, the
 * "game_dead" time-scale entry and secondChanceDuration. PauseTime freezes the countdown while a
 * popup or purchase is pending, and ResetTime restarts it. Purchase handlers are subscribed just
 * before buying and removed in both the success and the failure callback.
 */
using UnityEngine;

public class GUIScreen_GameDead : GUIScreen
{
	public GameObject iOS_Obj;
	public GameObject Android_Obj;

	/// <summary>
	/// Slowed time scale that SlowingDown eases toward and SpeedingUp eases back from.
	/// </summary>
	public float timeScale = 0.15f;
	public float slowDownDuration = 1.0f;
	public float waitDuration = 1.0f;
	public float speedUpDuration = 1.0f;
	public float finishDuration = 1.0f;
	public GUITransition secondChanceTransition;

	[Header("Second chance")]
	public float secondChanceDuration = 3.0f;
	public Transform timerPivot;
	public UISprite fillSprite;
	public float timerShakeAngle = 7;
	public float timerShakeOffset = 5;
	public System.Action<Item_Booster> SecondChanceUsed;
	public System.Action Finished;

	[Header("Second chance Android")]
	public Transform timerPivotAndroid;
	public UISprite fillSpriteAndroid;
	public UITexture iconTexture;
	public GameObject bulaBulaObj;
	public UILabel bulaBulaLabelDes;

	private GUIButton advertButton;

	public GUIElement_GameBooster adBooster;
	public GUIElement_GameBooster tokenBooster;
	public UIGrid boosterList;

	public GUIButton CloseButton;
	public GameObject AndroidBuyContainer;

	private Yodo1AndroidPay androidPay;

	public UITexture bubulaBackGroundTexture;

	public UITexture bubulaDesTexture;
	public GUIButton buyButton;
	/// <summary>
	/// Number of free revives; while SaveGameManager.FreeResurge is below this, the buy button
	/// revives for free.
	/// </summary>
	public int DefaultCount = 1;
	/// <summary>
	/// Once free revives are used up, scores below this revive for tokens and scores at or above it
	/// go to a store purchase.
	/// </summary>
	public int LimitScore = 100000;

	public UILabel tokenLabel;
	public UISprite tokenIcon;
	/// <summary>
	/// Overwritten in Awake with the token cost of the relive item.
	/// </summary>
	private int useTokenCoin = 20;
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

	enum State
	{
		SlowingDown,
		ShowVideo,
		WaitingForSecondChance,
		WaitingForABit,
		SpeedingUp,
		Finishing,
	};

	public bool UseResurge = false;

	/// <summary>
	/// Receives the rewarded-video result. On failure it shows a popup whose close restarts the
	/// countdown, and returns to WaitingForSecondChance. On success it leaves the screen and
	/// reports the advert revive to the mission.
	/// </summary>
	public void CallbackVedioReward(bool finished)
    {
        if (!finished)
        {
            GameTools.PopWindows(string.Empty, "REWARD_VIDEO_FAIL", ResetTime);
            m_stateMachine.SetState(State.WaitingForSecondChance, false);
        }
        else
        {
            m_stateMachine.SetState(State.Finishing, false);
            TimeScaleManager.SetTimeScale("game_dead", 1.0f);
            GUIScreenManager.PopScreen();
            Mission.Instance.OnAdvertReviceUsed(adBooster.BoosterItem);
            Mission.Instance.HasUsedAdvertRevice = true;
            ResetTime();
        }
    }

	/// <summary>
	/// Returns true only when there is no Player instance; otherwise it returns false and leaves
	/// currentTarget alone.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if (!Player.Instance)
		{
			return true;
		}

		return false;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Mirrors the subscriptions made in OnOpening, so reopening the screen does not stack
		// duplicate handlers.
		tokenBooster.button.Clicked -= OnTokenButtonClicked;
		adBooster.button.Clicked -= OnAdvertButtonClicked;

        // Releases the textures assigned while opening.
        bubulaBackGroundTexture.mainTexture = null;
        bubulaDesTexture.mainTexture = null;

	}

	public override void OnOpening()
	{
		base.OnOpening();
		tokenBooster.button.Clicked += OnTokenButtonClicked;
		adBooster.button.Clicked += OnAdvertButtonClicked;

		// Start the game dead state flow: slow down, show boosters, show second chance.
		// All stages can be skipped by the user tapping.
		m_stateMachine.SetState(State.SlowingDown, false);

		// 复活Log
		Yodo1SDKManager.EventWithJson ("SHOW_AD_DOOR", "GAME_DEAD");

		//--------------------------------------------bubula bubula part---------------------

		ItemSet itemSet = ItemManager.Instance.GetItemSet("costume");
		Item_Costume item = itemSet.EquippedItem as Item_Costume;
		// The equipped costume's image becomes the revive icon.
		iconTexture.mainTexture = AssetManager.LoadAsset<Texture2D>("Textures/" + item.imageName);

		SaveGameLeaderboardEntry gameScore = SaveGameManager.GetLeaderboard(Mission.Instance.MissionId).GetHeightScore();
		int heightScore = 0;
		if (gameScore != null)
		{
			heightScore = gameScore.Score;
		}

		// Below the best score the label shows the gap, e.g. best 5000 and current 3200 gives
		// 1800. Otherwise the best-score text is shown.
		if (Mission.Instance.Score < heightScore)
		{
			bulaBulaLabelDes.text = string.Format(GUIUtils.GetTermTranslation("GAME_DEAD_NORMAL_SCORE"), (heightScore - Mission.Instance.Score));
		}
		else
		{
			bulaBulaLabelDes.text = GUIUtils.GetTermTranslation("GAME_DEAD_BEST_SCORE");

		}

		//---------------------------

		//产品设计：每局只有【首次死亡（包括坐火箭飞鸟）时】才会出现1或5个金币的弹框“复活”按钮，之后所有死亡情况都是弹出钻石或直接过关的弹框。
		if (SaveGameManager.FreeResurge < DefaultCount && Yodo1SDKManager.isSupportThirdPay())
        {
            // These branches only run with third-party payment. While free revives remain, the
            // plain buy button is used. Once they are used, the buy button stays while behind the
            // best score; otherwise the purchase widget in AndroidBuyContainer replaces it.
            buyButton.gameObject.SetActive(true);
            AndroidBuyContainer.SetActive(false);
        }
        else if (SaveGameManager.FreeResurge >= DefaultCount && Yodo1SDKManager.isSupportThirdPay())
        {
            if(Mission.Instance.Score < heightScore)
			{
				 
				buyButton.gameObject.SetActive(true);
				AndroidBuyContainer.SetActive(false);

			}else 
			{
				buyButton.gameObject.SetActive(false);
				AndroidBuyContainer.SetActive(true);
			}
        }

        // Picks the description texture and token label to match the same free, token or purchase
        // branch OnAndroidRelive will take.
        AndroidOpen();
        bubulaBackGroundTexture.mainTexture = Resources.Load("Texture/valdedor_gui_bulabula_background") as Texture;

	}

	public override void OnOpened()
	{
		base.OnOpened();

		boosterList.Reposition();
	}

	public void delegateDo()
	{
	}

	/// <summary>
	/// Restarts the countdown with 5 seconds from the current time and restores normal game speed.
	/// Popups pass it as their close callback.
	/// </summary>
	private void ResetTime()
	{
		secondChanceDuration = 5.0f;
		m_stateMachine.ResetStartTime();
		TimeScaleManager.SetTimeScale("game_dead", 1.0f);
	}

	/// <summary>
	/// The 10000-second duration keeps WaitingForSecondChance from expiring, and time scale 0
	/// freezes gameplay while the player decides.
	/// </summary>
	private void PauseTime()
	{
		secondChanceDuration = 10000;
		TimeScaleManager.SetTimeScale("game_dead", 0.0f);
	}

	/// <summary>
	/// Shows a loading indicator and subscribes both result handlers before requesting the token
	/// pack, so whichever callback fires can unsubscribe both.
	/// </summary>
	public void BuyTokenDirect()
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Show("");
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnBuyTokenFailed;
		Singleton<StoreManager>.Instance.PurchaseProduct("token_pack_1", false);
	}

	public void OnBuyTokenSucess(string s, string transitionId)
	{ 
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnBuyTokenFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        GameTools.PopWindows(string.Empty, "DES_TOKEN_BUY_SCESS", ResetTime);
	}

	public void OnBuyTokenFailed(string s)
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnBuyTokenFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        GameTools.PopWindows("TOKEN_BUY_FAILED", "DES_TOKEN_BUY_FAILED", ResetTime);
	}

	private void OnTokenButtonClicked(GUIButton button)
	{
        // Too few tokens opens the get-coins popup (buy callback BuyTokenDirect, close callback
        // ResetTime) and freezes the countdown. Otherwise the revive happens at once.
        if (Mission.Instance.GetSecondchanceCost() > SaveGameManager.Tokens)
        {
            GUIPiece.Get<GUIPiece_HubGetCoins>().ShowCoinOrToken(true, BuyTokenDirect, ResetTime);
            PauseTime();
        }
        else
        {
            AudioListener.volume = 1f;
            m_stateMachine.SetState(State.Finishing, false);
            TimeScaleManager.SetTimeScale("game_dead", 1.0f);
            GUIScreenManager.PopScreen();
            Mission.Instance.OnTokenChanceUsed(tokenBooster.BoosterItem);
			// Logs the revive cost as two analytics purchase events.
			Yodo1DataAnalytics.TalkingDataOnPurchase ("TOKEN_RELIVE", 1, Mission.Instance.GetSecondchanceCost (), Yodo1DataAnalytics.CurrencyType.TOKEN);
            Yodo1DataAnalytics.TalkingDataOnPurchase("USE_FOR_RELIVE", 1, Mission.Instance.GetSecondchanceCost(), Yodo1DataAnalytics.CurrencyType.TOKEN);
        }
	}

	/// <summary>
	/// Resets the fill to full before entering the countdown state.
	/// </summary>
	private void BeginWaiting()
	{
		secondChanceTransition.Show();
		fillSprite.fillAmount = 1.0f;
		m_stateMachine.SetState(State.WaitingForSecondChance, false);
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.SlowingDown:
				if (stateRealTime < slowDownDuration)
				{
					// Linear ease from 1 to timeScale. With a duration of 1 and timeScale 0.15, at
					// 0.5 s the scale is 0.575.
					TimeScaleManager.SetTimeScale("game_dead", Mathf.Lerp(1.0f, timeScale, stateRealTime / slowDownDuration));
				}
				else
				{
					TimeScaleManager.SetTimeScale("game_dead", timeScale);
					BeginWaiting();
				}
				break;

			case State.ShowVideo:
			    //视频
				break;

			case State.WaitingForSecondChance:
				if (stateRealTime < secondChanceDuration)
				{
					// The fill drains linearly: with a 5-second duration, at 2 s it is 0.6. The
					// pivot jitters randomly each frame within the shake angle and offset.
					fillSpriteAndroid.fillAmount = Mathf.Clamp01(1.0f - (stateRealTime / secondChanceDuration));
					timerPivotAndroid.localRotation = Quaternion.AngleAxis(Random.Range(-timerShakeAngle, timerShakeAngle), Vector3.forward);
					timerPivotAndroid.localPosition = new Vector3(Random.Range(-timerShakeOffset, timerShakeOffset), Random.Range(-timerShakeOffset, timerShakeOffset));	
				}
				else
				{
					// When the countdown expires, the panel is hidden and the brief wait before
					// speeding up starts.
					fillSpriteAndroid.fillAmount = 1.0f;
					secondChanceTransition.Hide();
					m_stateMachine.SetState(State.WaitingForABit, false);
				}
				break;

			case State.WaitingForABit:
				if (stateRealTime >= waitDuration)
				{
					m_stateMachine.SetState(State.SpeedingUp, false);
				}
				break;
			case State.SpeedingUp:
				if (stateRealTime < speedUpDuration)
				{
					// Mirror of the slow-down: eases from timeScale back to 1 over
					// speedUpDuration.
					TimeScaleManager.SetTimeScale("game_dead", Mathf.Lerp(timeScale, 1.0f, stateRealTime / speedUpDuration));
				}
				else
				{
					TimeScaleManager.SetTimeScale("game_dead", 1.0f);
					m_stateMachine.SetState(State.Finishing, false);
				}
				break;

			case State.Finishing:
				// Nothing here leaves Finishing, so once finishDuration has passed the mission is
				// notified on every update while the screen is open.
				if (stateRealTime >= finishDuration)
				{
					Mission.Instance.OnDeadScreenFinished();
				}

				if (GUIPiece.Get<GUIPiece_Reward>().IsShown)
				{
					GUIPiece.Get<GUIPiece_Reward>().Hide();
				}

				break;
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Each update drives OnStateUpdated with the current state's elapsed real and game time.
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Ends the screen immediately at normal speed, skipping the rest of the state flow.
	/// </summary>
	private void OnCloseButton(GUIButton button)
	{
		TimeScaleManager.SetTimeScale("game_dead", 1.0f);
		Mission.Instance.OnDeadScreenFinished();
	}
    private void UseiOSUI(bool use){
        Android_Obj.gameObject.SetActive(!use);
        iOS_Obj.gameObject.SetActive(use);
    }
    protected override void Awake()
	{
		base.Awake();

		m_stateMachine.StateUpdated += OnStateUpdated;
        // The Android layout is always the one shown.
        UseiOSUI(false);

		CloseButton.Clicked += OnCloseButton;
		buyButton.Clicked += OnAndroidReliveButtonClick;
		useTokenCoin = ItemManager.Instance.GetItem("Item_Product_Func_relive_2").TokenCost;
		// Without third-party payment only the buy button shows. With it, a purchase prefab is
		// spawned under AndroidBuyContainer and initialised for relive. OnOpening adjusts both
		// again each time the screen opens.
		buyButton.gameObject.SetActive(!Yodo1SDKManager.isSupportThirdPay());
		if (Yodo1SDKManager.isSupportThirdPay())
		{
			androidPay = Yodo1AndroidPay.Instantiate(Resources.Load<Yodo1AndroidPay>("Yodo1Extend/Yodo1AndroidPay1"));
			androidPay.transform.parent = AndroidBuyContainer.transform;
			androidPay.transform.localPosition = Vector3.one;
			androidPay.Init(Yodo1AndroidPay.AndroidPayType.RELIVE);
		}
	}

	private void OnAndroidBuySccess(string s, string trainsitionId)
	{
		// Counts the purchase, restarts the countdown and unsubscribes both handlers. It then
		// grants and saves a booster and revives exactly as AndroidRelive does.
		SaveGameManager.ReliveIAPCount++;
		ResetTime();
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnAndroidBuySccess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnAndroidBuyFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();

		//来复活了log
		Yodo1SDKManager.EventWithJson("GAMEDEAD_RELIVE_SECESS","");
		SaveGameManager.AddRewardItem("Item_Booster_SuperBlueBoost", 1, string.Empty);
		SaveGameManager.Save();

		AudioListener.volume = 1f;
		m_stateMachine.SetState(State.Finishing, false);
		TimeScaleManager.SetTimeScale("game_dead", 1.0f);
		GUIScreenManager.PopScreen();
		Mission.Instance.OnAnroidChanceUsed(Mission.Instance.secondChanceBoosters[0]);
		GUIPiece.Get<GUIPiece_GameProp>().Refresh();

	}

	private void OnAndroidBuyFailed(string s)
	{
		GameTools.PopWindows("VALDEDOR_TIP_BACK_TITLE", "DES_TOKEN_BUY_FAILED", ResetTime);
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnAndroidBuySccess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnAndroidBuyFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();

	}

	public void OnAndroidReliveButtonClick(GUIButton button)
	{
		OnAndroidRelive();
	}

	/// <summary>
	/// Example: DefaultCount 1, FreeResurge 1, score 40000, LimitScore 100000 takes the token
	/// branch and charges useTokenCoin. A score of 150000 would open the store purchase instead.
	/// </summary>
	private void OnAndroidRelive()
	{
		//产品设计：每局只有【首次死亡（包括坐火箭飞鸟）时】才会出现1或5个金币的弹框“复活”按钮，之后所有死亡情况都是弹出钻石或直接过关的弹框。
		if (SaveGameManager.FreeResurge < DefaultCount){
			AndroidRelive();
			//复活次数
			SaveGameManager.FreeResurge += 1;
		}
		else if (Mission.Instance.Score < LimitScore){
			//调起弹框
			//钻少了，无法复活
			Item_TokenPack product = ItemManager.Instance.FindProduct("product_token_1") as Item_TokenPack;
			// Short of tokens: offline, a popup ends the screen on close. Online, a token purchase
			// starts and the countdown freezes. Either way it returns before UseResurge is set.
			if (SaveGameManager.Tokens < useTokenCoin){
				if (!Yodo1SDKManager.IsOnlineMode()){
				    GameTools.PopWindows(string.Empty, "COIN2_NOT_ENOUGH",delegate()
				         {
								TimeScaleManager.SetTimeScale("game_dead", 1.0f);
								Mission.Instance.OnDeadScreenFinished();
							});
				}
				else{
					Singleton<StoreManager>.Instance.PurchaseProduct("product_token_1", false, "COIN2_NOT_ENOUGH");
					PauseTime();
				}
				return;
			}
			// Tokens are removed before the revive, and the token revive count is bumped after it.
			SaveGameManager.RemoveTokens(useTokenCoin);
			AndroidRelive();
			SaveGameManager.ReliveTokenCount++;

		}else{
			//弹购买框！
			GUIPiece.Get<GUIPiece_Yodo1Loading>().Show("");
			PauseTime();
			// Handlers are attached before the purchase call so its result reaches
			// OnAndroidBuySccess or OnAndroidBuyFailed.
			Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnAndroidBuySccess;
			Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnAndroidBuyFailed;
			Singleton<StoreManager>.Instance.PurchaseProduct(Item_Product_Func.PRODUCT_FUNC_RELIVE);
			Yodo1SDKManager.EventWithJson("GAMEDEAD_RELIVE_CLICK", "");
		}
		// Reached after a free revive, a paid token revive, or the start of a store purchase.
		UseResurge = true;
	}

	/// <summary>
	/// Shared revive path: restarts timing, grants and saves a booster, restores audio, pops the
	/// screen and hands the mission its first second-chance booster.
	/// </summary>
	private void AndroidRelive(){
		ResetTime();
		SaveGameManager.AddRewardItem("Item_Booster_SuperBlueBoost", 1, string.Empty);
		SaveGameManager.Save();

		AudioListener.volume = 1f;
		m_stateMachine.SetState(State.Finishing, false);
		TimeScaleManager.SetTimeScale("game_dead", 1.0f);
		GUIScreenManager.PopScreen();
		Mission.Instance.OnAnroidChanceUsed(Mission.Instance.secondChanceBoosters[0]);
		GUIPiece.Get<GUIPiece_GameProp>().Refresh();

	}

	/// <summary>
	/// Uses the same free, token and purchase thresholds as OnAndroidRelive. The token price is
	/// only visible in the token branch.
	/// </summary>
	private void AndroidOpen()
	{
		if (SaveGameManager.FreeResurge < DefaultCount)
		{
			bubulaDesTexture.mainTexture = Resources.Load("Texture/valdedor_gui_bulabula_des2") as Texture;
			tokenLabel.gameObject.SetActive(false);
			tokenIcon.gameObject.SetActive(false);
		}
		else
		{			
			tokenLabel.text = useTokenCoin.ToString();
			if(Mission.Instance.Score< LimitScore)
			{
				bubulaDesTexture.mainTexture = Resources.Load("Texture/valdedor_gui_bulabula_des1") as Texture;
				tokenLabel.gameObject.SetActive(true);
				tokenIcon.gameObject.SetActive(true);

			}else{
				bubulaDesTexture.mainTexture = Resources.Load("Texture/valdedor_gui_bulabula_des") as Texture;
				tokenLabel.gameObject.SetActive(false);
				tokenIcon.gameObject.SetActive(false);
			}
		}

	}

	private void OnAdvertButtonClicked(GUIButton button)
	{
		// Freezes the countdown first, so it cannot expire while the video or the no-video popup
		// is up.
		PauseTime();
		
		Yodo1SDKManager.EventWithJson("CLICK_AD", "GAME_DEAD");
		Yodo1SDKManager.EventWithSwitchScreenAndType ("VIDEO_RELIVE", Yodo1SDKManager.EventKind.CLICK, string.Empty);
		if (Yodo1SDKManager.HasAdVideo())
		{
            // Audio is muted while the video plays. The result arrives through
            // CallbackVedioReward.
            AudioListener.volume = 0f;
            Yodo1SDKManager.ShowAdVideo(Yodo1SDKManager.VideoStatus.RELIVE);
			advertButton = button;
			m_stateMachine.SetState(State.ShowVideo, false);

		}
		else{
			// With no video available, closing the popup restarts the countdown.
			GameTools.PopWindows(string.Empty, "NONE_VIDEO", videoCallBack);
		}
	}

	private void videoCallBack(){
		ResetTime();
	}

}
