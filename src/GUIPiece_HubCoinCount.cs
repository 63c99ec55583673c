/*
 * Shows the hub's coin, token and star counts and animates changes to them. Coins and tokens
 * follow the same pattern. RainCoins and RainTokens add a pending amount to the saved balance.
 * OnUpdate drains that amount linearly in real time while a rain particle emitter runs.
 * ShowCoinIncrease and ShowTokenIncrease spawn an effect, play a sound and float a "+N" label
 * beside the count. OnShowing refreshes the labels, clears leftover tweens and subscribes the
 * three buttons. OnHiding ends rains, resets the out-of-funds pivots and unsubscribes. Each button
 * opens the shop with a default pack selected.
 */
using UnityEngine;


public class GUIPiece_HubCoinCount : GUIPiece
{
	#region Coin info
	[Header("Coin")]
	public GUIButton button;
	public UILabel coinCountLabel;
	public UILabel addedCoinsLabel;
	public Vector2 addedCoinsLabelOffset = new Vector2(40.0f, 0.0f);
	public Vector2 addedCoinsMoveOffset = new Vector2(0.0f, 50.0f);
	public Transform addedCoinsMoveOffsetPivot;
	public Transform addedCoinsPunchPivot;
	public Item defaultCoinPack;
	public ParticleSystem coinGlowParticles;
	public ParticleSystem coinRainParticles;
	public float addedCoinsPunchDuration = 0.35f;
	public float addedCoinsPunchScale = 1.2f;
	public float addedCoinsShowDuration = 2.0f;
	public float addedCoinsFadeOutDuration = 0.5f;
	public float coinRainTravelTime = 0.4f;
	public float coinRainCoinsPerSec = 10.0f;
    public Sound outOfCoinsSound;
    public Transform outOfCoinsPunchPivot;
	public float outOfCoinsPunchDuration = 0.35f;
	public float outOfCoinsPunchScale = 1.2f;
	public UIWidget effectWidget;
	public FXEmissionController coinCountIncreaseEffectPrefab;
	public Sound coinCountIncreaseSound;

	/// <summary>
	/// Last value written to the coin label, i.e. saved coins plus the remaining rain amount.
	/// OnUpdate compares it with the save to detect outside changes.
	/// </summary>
	int m_coinCount;
	float m_coinRainStartTime;
	float m_coinRainDuration;
	/// <summary>
	/// Rain amount at the start and the amount still left. A current count above zero is what keeps
	/// OnUpdate animating.
	/// </summary>
	int m_coinRainStartCount;
	int m_coinRainCurrentCount;
	#endregion
	
	#region Token info
	[Header("Token")]
	public GUIButton tokenButton;
	public UILabel tokenCountLabel;
	public UILabel addedTokensLabel;
	public Vector2 addedTokensLabelOffset = new Vector2(40.0f, 0.0f);
	public Vector2 addedTokensMoveOffset = new Vector2(0.0f, 50.0f);
	public Transform addedTokensMoveOffsetPivot;
	public Transform addedTokensPunchPivot;
	public Item defaultTokenPack;
	public ParticleSystem tokenGlowParticles;
	public ParticleSystem tokenRainParticles;
	public float addedTokensPunchDuration = 0.35f;
	public float addedTokensPunchScale = 1.2f;
	public float addedTokensShowDuration = 2.0f;
	public float addedTokensFadeOutDuration = 0.5f;
	public float tokenRainTravelTime = 0.4f;
	public float tokenRainCoinsPerSec = 10.0f;
	public Sound outOfTokensSound;
	public Transform outOfTokensPunchPivot;
	public float outOfTokensPunchDuration = 0.35f;
	public float outOfTokensPunchScale = 1.2f;
	public UIWidget tokenEffectWidget;
	public FXEmissionController tokenCountIncreaseEffectPrefab;
	public Sound tokenCountIncreaseSound;
	
	/// <summary>
	/// Token counterparts of the coin display and rain fields, used the same way.
	/// </summary>
	int m_tokenCount;
	float m_tokenRainStartTime;
	float m_tokenRainDuration;
	int m_tokenRainStartCount;
	int m_tokenRainCurrentCount;
	
	#endregion

	#region Star info
	[Header("Star")]
	public GUIButton starCountButton;
	public UILabel starCountLabel;
	public Item defaultStarPack;
	#endregion

	public void RainCoins(int count, float duration)
	{
		// Starts a rain: the label first shows the saved balance plus the full count, which
		// OnUpdate then shrinks toward the saved balance over the duration.
		m_coinRainStartCount = m_coinRainCurrentCount = count;
		// Real time is used so the countdown keeps running when the game's time scale is changed.
		m_coinRainStartTime = Time.realtimeSinceStartup;
		m_coinRainDuration = duration;

		UpdateCoinCount();
		
		// EmissionModule is a struct view, but its setters write through to the particle system,
		// so the local copy is enough.
		ParticleSystem.EmissionModule emission = coinRainParticles.emission;
		emission.enabled = true;
		emission.enabled = true;
	}
	
	public void RainTokens(int count, float duration)
	{
		m_tokenRainStartCount = m_tokenRainCurrentCount = count;
		m_tokenRainStartTime = Time.realtimeSinceStartup;
		m_tokenRainDuration = duration;
		
		UpdateTokenCount();
		
		ParticleSystem.EmissionModule emission = tokenRainParticles.emission;
		emission.enabled = true;
		emission.enabled = true;
	}
	
	public void ShowOutOfCoins()
	{
		SoundManager.Instance.PlaySound(outOfCoinsSound, SoundGroup.UI);

		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);
		Go.to(outOfCoinsPunchPivot, outOfCoinsPunchDuration, new GoTweenConfig().scale(outOfCoinsPunchScale, false).setEaseType(GoEaseType.Punch));	
	}
	
	public void ShowOutOfTokens()
	{
		SoundManager.Instance.PlaySound(outOfTokensSound, SoundGroup.UI);
		
		outOfTokensPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfTokensPunchPivot);
		Go.to(outOfTokensPunchPivot, outOfTokensPunchDuration, new GoTweenConfig().scale(outOfTokensPunchScale, false).setEaseType(GoEaseType.Punch));	
	}

	public void ShowCoinIncrease(int addedCoinCount)
	{
		// The effect and sound play on every call, even when the added amount is zero.
		GUIUtils.Instantiate(coinCountIncreaseEffectPrefab, effectWidget, false, false);
		SoundManager.Instance.PlaySound(coinCountIncreaseSound, SoundGroup.UI);
		
		// The floating "+N" label only appears for a nonzero amount.
		if (addedCoinCount != 0)
		{
			UpdateCoinCount();

			// N0 adds group separators and drops decimals, e.g. 1500 shows as "+1,500" under an
			// English culture.
			addedCoinsLabel.text = string.Format("+{0:N0}", addedCoinCount);
			addedCoinsMoveOffsetPivot.localPosition = Vector3.zero;
			addedCoinsPunchPivot.localScale = Vector3.one;
			
			Color color = addedCoinsLabel.color;
			// Alpha is restored because a previous fade-out left it at 0.
			color.a = 1.0f;
			addedCoinsLabel.color = color;
			
			// Places the popup just right of the printed count text. A count label at x 100 with a
			// printed width of 80 and the default offset of 40 gives x 220.
			addedCoinsLabel.transform.localPosition = (Vector2)coinCountLabel.transform.localPosition + new Vector2(coinCountLabel.printedSize.x, 0.0f) + addedCoinsLabelOffset;
			addedCoinsLabel.gameObject.SetActive(true);
			
			// Clears running tweens on all three targets so an older popup animation does not
			// fight the new one.
			Go.killAllTweensWithTarget(addedCoinsMoveOffsetPivot);
			Go.killAllTweensWithTarget(addedCoinsLabel);
			Go.killAllTweensWithTarget(addedCoinsPunchPivot);
			
			Go.to(addedCoinsPunchPivot, addedCoinsPunchDuration, new GoTweenConfig().scale(addedCoinsPunchScale, false).setEaseType(GoEaseType.Punch));

            // This local copy now holds the fade target, with the same colour at zero alpha.
            color.a = 0.0f;

            // Unscaled updates let the popup finish even while game time is slowed or paused.
            GoTweenChain tween = new GoTweenChain(new GoTweenCollectionConfig().setUpdateType(GoUpdateType.Unscaled));
			// The chain drifts the label by the move offset over the show duration, then fades it
			// out, then deactivates it when done.
			tween.append(new GoTween(addedCoinsMoveOffsetPivot, addedCoinsShowDuration, new GoTweenConfig().localPosition(addedCoinsMoveOffset, false).setEaseType(GoEaseType.Linear)));
			tween.append(new GoTween(addedCoinsLabel, addedCoinsFadeOutDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", color, false)));
			tween.setOnCompleteHandler(t => addedCoinsLabel.gameObject.SetActive(false)).autoRemoveOnComplete = true;
			tween.play();
		}
	}
	
	public void ShowTokenIncrease(int addedTokenCount)
	{
		GUIUtils.Instantiate(tokenCountIncreaseEffectPrefab, tokenEffectWidget, false, false);
		SoundManager.Instance.PlaySound(tokenCountIncreaseSound, SoundGroup.UI);
		
		if (addedTokenCount != 0)
		{
			UpdateTokenCount();
			
			addedTokensLabel.text = string.Format("+{0:N0}", addedTokenCount);
			addedTokensMoveOffsetPivot.localPosition = Vector3.zero;
			addedTokensPunchPivot.localScale = Vector3.one;
			
			Color color = addedTokensLabel.color;
			color.a = 1.0f;
			addedTokensLabel.color = color;
			
			addedTokensLabel.transform.localPosition = (Vector2)tokenCountLabel.transform.localPosition + new Vector2(tokenCountLabel.printedSize.x, 0.0f) + addedTokensLabelOffset;
			addedTokensLabel.gameObject.SetActive(true);
			
			Go.killAllTweensWithTarget(addedTokensMoveOffsetPivot);
			Go.killAllTweensWithTarget(addedTokensLabel);
			Go.killAllTweensWithTarget(addedTokensPunchPivot);
			
			Go.to(addedTokensPunchPivot, addedTokensPunchDuration, new GoTweenConfig().scale(addedTokensPunchScale, false).setEaseType(GoEaseType.Punch));

			color.a = 0.0f;

			GoTweenChain tween = new GoTweenChain(new GoTweenCollectionConfig().setUpdateType(GoUpdateType.Unscaled));
			tween.append(new GoTween(addedTokensMoveOffsetPivot, addedTokensShowDuration, new GoTweenConfig().localPosition(addedTokensMoveOffset, false).setEaseType(GoEaseType.Linear)));
			tween.append(new GoTween(addedTokensLabel, addedTokensFadeOutDuration, new GoTweenConfig().setEaseType(GoEaseType.SineOut).colorProp("color", color, false)));
			tween.setOnCompleteHandler(t => addedTokensLabel.gameObject.SetActive(false)).autoRemoveOnComplete = true;
			tween.play();

		}
	}
	
	protected override void OnShowing()
	{
		base.OnShowing();
		
		UpdateCoinCount();
		// Hides any popup left over from the last time the piece was shown, and kills its tweens
		// below.
		addedCoinsLabel.gameObject.SetActive(false);
		
		Go.killAllTweensWithTarget(addedCoinsMoveOffsetPivot);
		Go.killAllTweensWithTarget(addedCoinsLabel);
		Go.killAllTweensWithTarget(addedCoinsPunchPivot);
		
		// Subscribed here and removed in OnHiding, so each showing must be paired with a hiding or
		// the handlers would run more than once per click.
		button.Clicked += OnButtonClicked;	

		UpdateTokenCount();
		addedTokensLabel.gameObject.SetActive(false);
		
		Go.killAllTweensWithTarget(addedTokensMoveOffsetPivot);
		Go.killAllTweensWithTarget(addedTokensLabel);
		Go.killAllTweensWithTarget(addedTokensPunchPivot);
		
		tokenButton.Clicked += OnTokenButtonClicked;

		UpdateStarCount();
		starCountButton.Clicked += OnStarButtonClicked;
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		
		// Zeroing the remaining amount ends the rain at once, so the next refresh shows only the
		// saved balance.
		m_coinRainCurrentCount = 0;
		ParticleSystem.EmissionModule coinEmission = coinRainParticles.emission;
		coinEmission.enabled = false;
		// Resets the out-of-funds pivot so a punch cut off by hiding does not leave it scaled.
		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);
		
		button.Clicked -= OnButtonClicked;

		m_tokenRainCurrentCount = 0;
		ParticleSystem.EmissionModule tokenEmission = tokenRainParticles.emission;
		tokenEmission.enabled = false;
		outOfTokensPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfTokensPunchPivot);
		
		tokenButton.Clicked -= OnTokenButtonClicked;

		starCountButton.Clicked -= OnStarButtonClicked;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// During a rain the label is refreshed every frame.
		if (m_coinRainCurrentCount > 0)
		{
			float curTime = Time.realtimeSinceStartup;
			// Linear countdown. With a count of 100 and a duration of 2 s, after 0.5 s t is 0.75,
			// so 75 remains; once t reaches 0 or less the rain stops and emission is turned off.
			float t = 1.0f - (curTime - m_coinRainStartTime) / m_coinRainDuration;
			m_coinRainCurrentCount = Mathf.RoundToInt(t * m_coinRainStartCount);

			if (m_coinRainCurrentCount <= 0)
			{
				m_coinRainCurrentCount = 0;
				ParticleSystem.EmissionModule emission = coinRainParticles.emission;
				emission.enabled = false;
				emission.enabled = false;
			}
			
			UpdateCoinCount();
		}
		else if (m_coinCount != SaveGameManager.Coins)
		{
			// Outside a rain, the saved balance is polled so that purchases or spending made
			// elsewhere show up.
			UpdateCoinCount();
		}
		
		if (m_tokenRainCurrentCount > 0)
		{
			float curTime = Time.realtimeSinceStartup;
			float t = 1.0f - (curTime - m_tokenRainStartTime) / m_tokenRainDuration;
			m_tokenRainCurrentCount = Mathf.RoundToInt(t * m_tokenRainStartCount);
			
			if (m_tokenRainCurrentCount <= 0)
			{
				m_tokenRainCurrentCount = 0;
				ParticleSystem.EmissionModule emission = tokenRainParticles.emission;
				emission.enabled = false;
				emission.enabled = false;
			}
			
			UpdateTokenCount();
		}
		else if (m_tokenCount != SaveGameManager.Tokens)
		{
			UpdateTokenCount();
		}
	}
	
	private void OnButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
		// The pack is selected before the transition, and the transition only runs if the shop is
		// closed. If it is already open, the selection changes in place.
		shop.SelectItem(defaultCoinPack);
        shop.SetPruductTabs(true);
        Yodo1DataAnalytics.TrackDplusEvent("Hub_Coin_Jump");
        if (!GUIScreen.Get<GUIScreen_HubShop>().IsOpen)
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop");
		}
	}

	private void OnStarButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
		shop.SelectItem(defaultStarPack);
        shop.SetPruductTabs(true);
        // The star button follows the same path as the coin button but sends no analytics event.
        if (!GUIScreen.Get<GUIScreen_HubShop>().IsOpen)
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop");
		}
	}

	private void OnTokenButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
        shop.SetPruductTabs(true);
        if (Mission.Instance.GenerateChallengeList().Count > 0) // If no challenges are available, we should keep the default token button selection.
        {
            shop.SelectItem(defaultTokenPack);
        }
        Yodo1DataAnalytics.TrackDplusEvent("Hub_Token_Jump");
        if (!GUIScreen.Get<GUIScreen_HubShop>().IsOpen)
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop");
		}
	}

	private void UpdateCoinCount()
	{
		// The displayed count is the saved balance plus whatever rain amount is still pending.
		m_coinCount = SaveGameManager.Coins + m_coinRainCurrentCount;
		coinCountLabel.text = m_coinCount.ToString("N0");
	}
	
	private void UpdateTokenCount()
	{
		m_tokenCount = SaveGameManager.Tokens + m_tokenRainCurrentCount;
		tokenCountLabel.text = m_tokenCount.ToString("N0");
	}

	private void UpdateStarCount()
	{
		// The star count is read only when the piece is shown; OnUpdate does not poll it.
		starCountLabel.text = ChallengeManager.Instance.TotalCurrentStars.ToString();
	}
}
