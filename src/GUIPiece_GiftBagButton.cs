/*
 * Keeps a bar of gift-bag buttons keyed by GiftType, builds it from saved and SDK state, and
 * routes clicks to the matching gift panel or video ad. Awake creates the dictionary and runs
 * Init, which offers each eligible type to AddButton. AddButton, RemoveButton and Init end with
 * UpdateButtonsPos, which places every button and wires its click to OnButtonClick.
 * GUIPiece_GiftBag calls RemoveButton and AddButton after a purchase and reads the screen stored
 * by ShowAdvideoButton for its analytics. Showing and hiding restart or stop the burst particles,
 * and luxury and super buttons get a repeating shake.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUIPiece_GiftBagButton : GUIPiece {
    public GUITransition transition;
    /// <summary>
    /// One button per type; AddButton checks this dictionary to refuse duplicates.
    /// </summary>
    private Dictionary<GUIPiece_GiftBag.GiftType , Title_Button> buttonList;
    public GameObject buttonSrc;
	public Dictionary<GUIPiece_GiftBag.GiftType , Title_Button> ButtonList
    {
        get
        {
            return buttonList;
        }
    }
    protected override void Awake()
    {
        base.Awake();
        buttonList = new Dictionary<GUIPiece_GiftBag.GiftType, Title_Button>();
        Init();
    }
    protected override void OnShowing()
    {
        base.OnShowing();
        transition.Show();
        this.StartCoroutine(ParticleActive(true));
		if (isShowHandIcon) {
			// The hand hint on the luxury button returns on every show until a luxury click clears
			// isShowHandIcon.
			GUIPiece_GiftBagButton unit = GUIPiece.Get<GUIPiece_GiftBagButton>(); 
			Title_Button titleBtn = unit.GetButton(GUIPiece_GiftBag.GiftType.LuxuryGiftBag); 
			if (titleBtn != null) {
				titleBtn.headIcon.SetActive(true);
			}
		}
    }
    /**
    * @brief:hide process
    */
    protected override void OnHiding()
    {
        base.OnHiding();
        this.StartCoroutine(ParticleActive(false));
    }
    /**
 * @brief:show large button
 */
    public static void ShowAdvideoButton(Vector3 showPos, Vector3 hidePos , GUIScreen screen)
    {
        // Acts on the instance from GUIPiece.Get: every button except videoAd is deactivated, the
        // transition's endpoints are replaced before showing, and the given screen is stored for
        // analytics names.
        SetGiftBagButtonActive(false);
        GUIPiece_GiftBagButton giftBagButton = GUIPiece.Get<GUIPiece_GiftBagButton>();
        giftBagButton.transition.showPos = showPos;
        giftBagButton.transition.hidePos = hidePos;
        giftBagButton.Show(string.Empty);
        giftBagButton.SetParenScreentUI<GUIScreen>(screen);
    }
    /**
    * @brief:close large button
    */
    public static void HideAdvideoButton(Vector3 showPos, Vector3 hidePos)
    {
        // Re-enables the non-video buttons and hides with new endpoints; showDuration stays at 0.5
        // seconds for later shows as well.
        SetGiftBagButtonActive(true);
        GUIPiece_GiftBagButton giftBagButton = GUIPiece.Get<GUIPiece_GiftBagButton>();
        giftBagButton.transition.showPos = showPos;
        giftBagButton.transition.hidePos = hidePos;
        giftBagButton.transition.showDuration = 0.5f;
        giftBagButton.Hide();
    }

    private static void SetGiftBagButtonActive(bool act)
    {
        GUIPiece_GiftBagButton giftBagButton = GUIPiece.Get<GUIPiece_GiftBagButton>();

        // Only toggles active state; the dictionary and positions are unchanged.
        foreach (var item in giftBagButton.ButtonList)
        {
            if (item.Key != GUIPiece_GiftBag.GiftType.videoAd)
            {
                NGUITools.SetActive(item.Value.gameObject, act);
            }
        }
    }

   

   

    private IEnumerator ParticleActive(bool act)
    {
        // For each button with an FX_Burst_Ring child, every particle system is stopped and
        // cleared, then after an end-of-frame wait gets render queue 2999 and is played or left
        // stopped per act, with emission matching; last, the effect object is shown or hidden.
        // Each system costs one frame, so the pass spreads over several frames.
        foreach (Title_Button button in buttonList.Values)
        {
            Transform particle = button.transform.FindChild("FX_Burst_Ring");
            if(particle != null)
            {
                ParticleSystem[] pslist = particle.GetComponentsInChildren<ParticleSystem>();
                if (pslist != null)
                {
                    for (int i = 0; i < pslist.Length; i++)
                    {
                        pslist[i].Stop(true);
                        pslist[i].Clear();
                        yield return new WaitForEndOfFrame();
                        GameTools.SetRenderQueue<ParticleSystem>(pslist[i], 2999);
                        pslist[i].Play(act);
                        ParticleSystem.EmissionModule em = pslist[i].emission;
                        em.enabled = act;
                    }
                }
                ParticleSystem ps = particle.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Stop(true);
                    ps.Clear();
                    yield return new WaitForEndOfFrame();
                    GameTools.SetRenderQueue<ParticleSystem>(ps, 2999);
                    ps.Play(act);
                    ParticleSystem.EmissionModule em = ps.emission;
                    em.enabled = act;
                }
                particle.gameObject.SetActive(act);
            }
        }

        yield return null;
    }

    /**
    * @brief:init buttons
    */
    private void Init()
    {
        // videoAd needs the SDK ad flag, QGiftBag is offered until bought, DayGiftBag while
        // GetDailyGiftStatus is true, SuperGiftBag never and LuxuryGiftBag always; AddButton can
        // still refuse any of them.
        foreach (GUIPiece_GiftBag.GiftType type in Enum.GetValues(typeof(GUIPiece_GiftBag.GiftType)))
        {
            if (type == GUIPiece_GiftBag.GiftType.videoAd)
            {
                if (Yodo1SDKManager.instance.isShowAd_Look == false)
                {
                    continue;
                }
            }
            else if (type == GUIPiece_GiftBag.GiftType.QGiftBag)
            {
                if (SaveGameManager.QGiftBag == true)
                {
                    continue;
                }
            }
            else if (type == GUIPiece_GiftBag.GiftType.DayGiftBag)
            {
                if (GiftManager.Instance.GetDailyGiftStatus() != true)
                {
                    continue;
                }
            }
            else if (type == GUIPiece_GiftBag.GiftType.SuperGiftBag)
            {
                continue;
            }

            AddButton(type);
        }
        UpdateButtonsPos();
    }
    /**
     * @brief: remove one button
     * @param:button's type
     */
    public void RemoveButton(GUIPiece_GiftBag.GiftType type)
    {
        // Acts only when DictionryUtils.GetValue finds a button; it is deactivated first because
        // Destroy takes effect at the end of the frame.
        if (DictionryUtils.GetValue<GUIPiece_GiftBag.GiftType, Title_Button>(buttonList, type, null) != null)
        {
            List<Transform> listTran = new List<Transform>();
            Title_Button button = buttonList[type];
            button.gameObject.SetActive(false);
            GameObject.Destroy(button.gameObject);
            buttonList.Remove(type);
            UpdateButtonsPos();
        }
    }
    /**
    * @brief:add one button
    * @param:button's type
    */
    public void AddButton(GUIPiece_GiftBag.GiftType type)
    {
        // Nothing is added on WeChat builds or while the hub shop screen is current; videoAd also
        // needs the ad flag, and a type already present is ignored.
        if (Yodo1SDKManager.isSupportWechat())
        {
            return;
        }
        if (GUIScreenManager.CurrentScreen is GUIScreen_HubShop)
        {
            return;
        }

        if (type == GUIPiece_GiftBag.GiftType.videoAd)
        {
            if (Yodo1SDKManager.instance.isShowAd_Look == false)
            {
                return;
            }
        }

        if (buttonList.ContainsKey(type))
        {
            return;
        }
        
        // Parented to the transition so the copy moves with the bar's show and hide animation.
        GameObject button = GameObject.Instantiate(buttonSrc) as GameObject;
        button.transform.parent = transition.transform;
        button.layer = LayerMask.NameToLayer("NGUI");
        Title_Button buttonUI = button.GetComponent<Title_Button>();
        buttonUI.Type = type;

        // LoadParticle runs up to its yield at once, so the FX_Burst_Ring child exists when
        // AddButton returns.
        if (type == GUIPiece_GiftBag.GiftType.LuxuryGiftBag)
        {
            this.AddRotation(buttonUI);
            StartCoroutine("LoadParticle", button.transform);
        }
        if (type == GUIPiece_GiftBag.GiftType.SuperGiftBag)
        {
            this.AddRotation(buttonUI);
            StartCoroutine("LoadParticle", button.transform);
        }
        if (buttonList.ContainsKey(type) == false)
        {
            buttonList.Add(type, buttonUI);
        }
        
        UpdateButtonsPos();
    }
    private IEnumerator LoadParticle(Transform parent)
    {
        GameObject ParticleObj = (GameObject)Instantiate(Resources.Load("FX/FX_Burst_Ring"));
        ParticleObj.transform.parent = parent;
        ParticleObj.name = "FX_Burst_Ring";
        yield return null;
    }

    /**
    * @brief:updates positions of button
    */
    private void UpdateButtonsPos()
    {
        // Each y is index * btnGap + tempOffset: Luxury 0 * -270 - 10 = -10; videoAd before any
        // offset -1 * -270 = 270; QGiftBag or DayGiftBag 1 * -270 = -270. x, tempOffset and btnGap
        // are not reset per button, so after LuxuryGiftBag a QGiftBag lands at -280, and after
        // SuperGiftBag later buttons keep x = -295; placement thus follows the dictionary's
        // enumeration order.
        float x = 0;
        float y = 0;
        float z = 0;
	float tempOffset = 0;
        int index = 0;
        foreach (KeyValuePair<GUIPiece_GiftBag.GiftType, Title_Button> item in buttonList)
        {
            Title_Button button = item.Value;
            button.transform.parent = transition.transform;
            button.transform.localScale = Vector3.one;
            switch (item.Key)
            {
                //video ad button
                case GUIPiece_GiftBag.GiftType.videoAd:
                    index = -1;
                    btnGap = -270f;
                    break;
                case GUIPiece_GiftBag.GiftType.QGiftBag:
                    index = 1;
                    btnGap = -270f;
                    if (Yodo1SDKManager.isSupportWechat())
                    {
                        btnGap = 0;
                    }
                    break;
                case GUIPiece_GiftBag.GiftType.DayGiftBag:
                    index = 1;
                    btnGap = -270f;
                    if (Yodo1SDKManager.isSupportWechat())
                    {
                        btnGap = 0;
                    }
                    break;
                case GUIPiece_GiftBag.GiftType.LuxuryGiftBag:
                    index = 0;
                    btnGap = -270f;
                    tempOffset = -10f;
                    break;
                //super gift bag
                case GUIPiece_GiftBag.GiftType.SuperGiftBag:
                    index = -1;
                    x = -295;
                    btnGap = -270f;
                    break;
                default:
                    break;
            }
            y = index * btnGap + tempOffset;
            index++;
            button.transform.localPosition = new Vector3(x, y, z);
            // Reassigned on every layout pass, so each newly added button gets the handler.
            button.actionIndexEvent = OnButtonClick;
        }
    }

    private void OnButtonClick(GUIPiece_GiftBag.GiftType type)
    {
        // Class name of the stored screen used as the analytics suffix; any other screen or none
        // gives an empty string.
        string screenstr = string.Empty;
        if (ScreenUI is GUIScreen_Hub)
        {
            screenstr = "GUIScreen_Hub";
        }
        else if (ScreenUI is GUIScreen_Title)
        {
            screenstr = "GUIScreen_Title";
        }
        else if (ScreenUI is GUIScreen_HubVersus)
        {
            screenstr = "GUIScreen_HubVersus";
        }
        else if (ScreenUI is GUIScreen_HubShop)
        {
            screenstr = "GUIScreen_HubShop";
        }
        else if (ScreenUI is GUIScreen_HubMainMissions)
        {
            screenstr = "GUIScreen_HubMainMissions";
        }

        switch (type)
        {
            case GUIPiece_GiftBag.GiftType.videoAd:
                // Nothing is logged or shown when CheckCanWatchVideo returns false.
                if (Yodo1SDKManager.instance.CheckCanWatchVideo() == false)
                {
                    return;
                }
                Yodo1SDKManager.EventWithSwitchScreenAndType("VIDEO", Yodo1SDKManager.EventKind.CLICK, screenstr);
                Yodo1SDKManager.showInterstitialAd(Yodo1SDKManager.VideoStatus.FREETOKEN);
                break;
            case GUIPiece_GiftBag.GiftType.QGiftBag:
                GUIPiece.Get<GUIPiece_GiftPack>().Init(ItemManager.Instance.GetItem("Item_Gift_Fresh"));
                Yodo1SDKManager.EventWithJson(getOpenTypeToString(type) + screenstr, string.Empty);
                break;
            case GUIPiece_GiftBag.GiftType.DayGiftBag:
                GUIPiece.Get<GUIPiece_GiftPack>().Init(ItemManager.Instance.GetItem("Item_Gift_Daily"));
                Yodo1SDKManager.EventWithJson(getOpenTypeToString(type) + screenstr, string.Empty);
                break;
            case GUIPiece_GiftBag.GiftType.LuxuryGiftBag:
                GUIPiece.Get<GUIPiece_GiftList>().Show(string.Empty);

			string name = screenstr + "_CLICK_SALEGIFT";
			Yodo1SDKManager.EventWithSwitchScreenAndType("SALEGIFT", Yodo1SDKManager.EventKind.CLICK,screenstr);

                Yodo1SDKManager.EventWithJson(name, string.Empty);
                Yodo1SDKManager.EventWithJson("OPEN_NOBILITYGIFT" + screenstr, string.Empty);
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_GIFT");
			// Keeps OnShowing from re-enabling the hand icon for the rest of this instance's life.
			isShowHandIcon = false;
			GUIPiece_GiftBagButton unit = GUIPiece.Get<GUIPiece_GiftBagButton>(); 
			Title_Button titleBtn = unit.GetButton(GUIPiece_GiftBag.GiftType.LuxuryGiftBag); 
			titleBtn.headIcon.SetActive(false);
                break;
            case GUIPiece_GiftBag.GiftType.SuperGiftBag:
                GUIPiece.Get<GUIPiece_SuperGift>().Show(string.Empty);
                break;
            default:
                break;
        }
    }
	/// <summary>
	/// Starts true for each new component, so the hint shows until the first luxury click.
	/// </summary>
	public bool isShowHandIcon = true;
    /// <summary>
    /// Event prefix for QGiftBag and DayGiftBag; every other type gives an empty string.
    /// </summary>
    public string getOpenTypeToString(GUIPiece_GiftBag.GiftType type)
    {
        string resultType = string.Empty;
        switch (type)
            {
                case GUIPiece_GiftBag.GiftType.QGiftBag:
                    resultType = "OPEN_QGIFTBAG";
                    break;
                case GUIPiece_GiftBag.GiftType.DayGiftBag:
                    resultType = "OPEN_DAYGIFTBAG";
                    break;
                default:
                    break;
            }

        return resultType;
    }

    public Title_Button GetButton(GUIPiece_GiftBag.GiftType type)
    {
        if (buttonList.ContainsKey(type))
        {
            return buttonList[type];
        }
        return null;
    }
	private GUIScreen ScreenUI;
    public void SetParenScreentUI<T>(T t) where T : GUIScreen
    {
        // Read by OnButtonClick and, through GetParentUI, by GUIPiece_GiftBag.
        ScreenUI = t;
    }

    public T GetParentUI<T>() where T : GUIScreen
    {
        // The cast throws InvalidCastException if the stored screen is not a T; null when nothing
        // is stored.
        if (ScreenUI != null)
        {
            return (T)ScreenUI;
        }
        
        return null;
    }

    /// <summary>
    /// Every listed type in UpdateButtonsPos overwrites this, so -300 only matters for a type with
    /// no case.
    /// </summary>
    float btnGap = -300f;

    /// <summary>
    /// Seconds for one leg of the ping-pong tilt between 15 and -10 degrees; AddRotation's
    /// immediate-sample branch runs only if this is zero or less.
    /// </summary>
    float duration = 0.12f;
    private void AddRotation(Title_Button button)
    {
        // The tween goes on the video icon when the video-ad container is active, else on the
        // normal icon; Shake picks the same target.
        TweenRotation rotatin = UITweener.Begin<TweenRotation>(button.videoAdContain.gameObject.activeSelf ? button.videoIcon.gameObject : button.icon.gameObject, duration);
        rotatin.from = new Vector3(0, 0, 15);
        rotatin.to = new Vector3(0, 0, -10);
        rotatin.style = UITweener.Style.PingPong;
        TweenRotation comp = rotatin;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            rotatin.enabled = false;
        }
        // Cancelling first keeps one 1.5-second Shake schedule however many buttons call this.
        CancelInvoke("Shake");
        InvokeRepeating("Shake", 1.5f, 1.5f);
    }

    /// <summary>
    /// Shared phase for all buttons: tilt runs 1.5 seconds, then pauses 1.5 seconds.
    /// </summary>
    private bool act = false;
    void Shake()
    {
        // On the off phase the normal icon's angles are reset to zero.
        act = !act;
        foreach (var unit in buttonList.Values)
        {
            TweenRotation rotatin = unit.icon.GetComponent<TweenRotation>();
            if(unit.videoAdContain.gameObject.activeSelf)
            {
                rotatin = unit.videoIcon.GetComponent<TweenRotation>();  
            }
            if (rotatin == null)
            {
                continue;
            }
            rotatin.enabled = act;
           
            if(!act)
            {
                unit.icon.transform.localEulerAngles = Vector3.zero;
            }
        }
    }
}
