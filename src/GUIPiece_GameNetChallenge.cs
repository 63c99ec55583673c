/*
 * Shows the current multiplayer challenge in a window, reads its progress and the local player's
 * status from the network client's blackboard on every update, and plays sounds when the state
 * changes. ShowChallenge has three outcomes: it re-shows the same challenge, sets up a new one at
 * once while hidden, or, while visible, shrinks the pivot to zero, swaps the content and grows the
 * pivot back. SetupChallenge picks a layout by challenge kind. A count challenge needing more than
 * one count gets the toggle list, a count challenge needing one count gets neither toggles nor
 * bar, and any other challenge gets the progress bar. OnUpdate runs UpdateChallenge only while a
 * challenge is set, and every state change goes through m_state, whose StateEntered handler,
 * attached in Awake, plays the sounds.
 */
using UnityEngine;

public class GUIPiece_GameNetChallenge : GUIPiece
{
    /// <summary>
    /// Active is set on show and on setup. NearTimeout is set from the remaining time, and Success
    /// and Fail come from the blackboard status. Entering any state other than Active plays a
    /// sound.
    /// </summary>
    public enum State
    {
        Active,
        NearTimeout,
        Success,
        Fail
    }
    
    public GUITransition attentionTransition;
    public GUITransition pauseTransition;
    
    public UIWidget window;
    public Transform pivot;
    
    public float shrinkDuration = 0.25f;
    public float growDuration = 0.25f;    
    public float flashDuration = 0.5f;    
    public int flashCount = 3;
    
    public float descTextWindowLeftOffset = 96.0f;
    public float descTextWindowRightOffset = 16.0f;
    public float descTextValueOffset = 16.0f;
    public float descTextHeightBase = 90.0f;
    public float descTextHeightSubtract = 50.0f;
    public float descTextHeightScale = 0.4f;
    public float descTextHeightMinimum = 180.0f;
    
    public float tickingSoundDelay = 2.5f;
    
    public int failStrikeoutWidth = 600;
    public float failStrikeoutDuration = 0.25f;
    
    [Header("Flash")]
    public UIWidget flashWidget;
    public Sound flashSound;
    
    [Header("Description")]
    public UILabel descriptionText;
    public GUILabelTheme normalDescriptionTextTheme;
    public GUILabelTheme completeDescriptionTextTheme;
    public GUILabelTheme failDescriptionTextTheme;
    
    [Header("Timer")]
    public UISprite timerSprite;
    public UISprite timerFailSprite;
    
    [Header("Challenge Progress")]
    public UISprite barWindow;
    public UISprite barCurrentFillSprite;
    public UISprite barBestFillSprite;

    public GUIElementList countToggleList;
    
    public UISprite failStrikeoutSprite;
    
    [Header("Sounds")]
    public Sound tickingSound;
    public Sound completedSound;
    public Sound timeoutSound;
    public Sound failedSound;
    
    /// <summary>
    /// Every visual state change goes through SetState, so sounds are only triggered by
    /// OnStateEntered and never directly by the update code.
    /// </summary>
    private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
    
    private Challenge m_challenge = null;
    /// <summary>
    /// Holds the count last pushed to the toggles, so UpdateChallenge re-toggles them only when the
    /// challenge's Count actually changes.
    /// </summary>
    private int m_lastCount;
    
    public void ShowChallenge(Challenge challenge)
    {
        // The same challenge keeps its existing layout and progress, so it only needs to be shown
        // again.
        if (m_challenge == challenge)
        {
            Show();
        }
        else if (!IsShowing)
        {
            // While hidden there is nothing on screen to animate, so the layout is built at once
            // before showing.
            SetupChallenge(challenge);
            Show();
        }
        else
        {
            // Clearing the challenge makes OnUpdate skip UpdateChallenge while the old content
            // shrinks. The shrink's completion callback restores it through SetupChallenge and
            // then grows the pivot back to full scale.
            m_challenge = null;
            Go.to(pivot,
                  shrinkDuration,
                  new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.CubicIn).onComplete(
                      (AbstractGoTween t) =>
                      {
                          SetupChallenge(challenge);
                          Go.to(pivot, growDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.CubicOut));
                      }));
        }
    }
    
    public void ShowPauseTransition()
    {
        pauseTransition.Show();
    }
    
    public void HidePauseTransition()
    {
        pauseTransition.Hide();
    }
    
    public void ShowAttention()
    {
        attentionTransition.Show();
    }
    
    public void HideAttention()
    {
        attentionTransition.Hide();
    }
    
    /// <summary>
    /// Matches the length of Flash: flashCount*2 half-flashes of flashDuration*0.5/speedScale each.
    /// With 0.5 s, 3 flashes and speedScale 1 this gives 1.5 s, and with speedScale 2 it gives 0.75
    /// s.
    /// </summary>
    public float CalculateFlashAudioDuration(float speedScale)
    {
        return flashDuration * flashCount / speedScale;
    }
    
    public void Flash(float speedScale)
    {
        // Resets alpha to 0 first, so the ping-pong always begins from invisible and a running
        // flash is replaced rather than stacked.
        CancelFlash();
        Go.to(flashWidget,
              flashDuration * 0.5f / speedScale,
              new GoTweenConfig()
                  .floatProp("alpha", 1.0f)
                  .setEaseType(GoEaseType.QuadInOut)
                  .setIterations(flashCount * 2, GoLoopType.PingPong)
                  .onIterationStart(OnFlashIterationStart));
    }
    
    private void OnFlashIterationStart(AbstractGoTween t)
    {
        // Iterations alternate between fade-in and fade-out, and even completed counts mark the
        // start of a fade-in. The sound therefore plays once per flash, flashCount times in all.
        if ((t.completedIterations % 2) == 0)
        {
            SoundManager.Instance.PlaySound(flashSound, SoundGroup.UI);
        }        
    }
    
    /// <summary>
    /// Only the state is reset here; the layout and challenge from the last setup are kept.
    /// </summary>
    protected override void OnShowing()
    {
        CancelFlash();
        m_state.SetState(State.Active);
    }
    
    protected override void OnHiding()
    {
        CancelFlash();
        // Kills any shrink or grow tween and restores full scale, so hiding in the middle of a
        // swap does not leave the window scaled down.
        Go.killAllTweensWithTarget(pivot);
        pivot.localScale = Vector3.one;
        HideAttention();
    }
    
    private void CancelFlash()
    {
        Go.killAllTweensWithTarget(flashWidget);
        flashWidget.alpha = 0.0f;
    }
    
    private void SetupChallenge(Challenge challenge)
    {
        m_challenge = challenge;
        m_state.SetState(State.Active);
        
        // Both bounds are in the parent's local space: the window's x position plus its left (x)
        // or right (z) drawing edge, moved inward by the offsets.
        float descLeftBound = window.transform.localPosition.x + window.drawingDimensions.x + descTextWindowLeftOffset;
        float descRightBound = window.transform.localPosition.x + window.drawingDimensions.z - descTextWindowRightOffset;

        bool barVisible = false;
        bool countVisible = false;
        
        if (m_challenge is Challenge_Count)
        {
            Challenge_Count challengeCount = m_challenge as Challenge_Count;
            
            // A single required count shows no toggles, so the right bound stays at the window
            // edge.
            if (challengeCount.countRequirements.count > 1)
            {
                countVisible = true;
                
                countToggleList.ClearElements();
                
                for (int i = 0; i < challengeCount.countRequirements.count; ++i)
                {
                    GUIElement_CommonToggleSprite element = countToggleList.AddElement<GUIElement_CommonToggleSprite>();
                    element.SetToggled(false, false);
                }
                
                countToggleList.UpdateElementPositions();
                
                // Example: list x 200, elementOffset.x -40 and 3 elements give 200 + (-40 × 2.5) =
                // 100, minus 16 gives a right bound of 84.
                descRightBound = countToggleList.transform.localPosition.x + countToggleList.elementOffset.x * (countToggleList.ElementCount - 0.5f) - descTextValueOffset;
            }
        }
        else
        {
            barVisible = true;
            // The description must end before the bar's left drawing edge, minus a gap.
            descRightBound = barWindow.transform.localPosition.x + barWindow.drawingDimensions.x - descTextValueOffset;
        }
        
        Vector3 descTextPos = descriptionText.transform.localPosition;
        // Centres the label between the bounds and gives it the span as its width; for example,
        // left -300 and right 100 give x -100 and width 400.
        descTextPos.x = (descRightBound + descLeftBound) * 0.5f;
        descriptionText.transform.localPosition = descTextPos;
        descriptionText.width = Mathf.RoundToInt(descRightBound - descLeftBound);
        
        descriptionText.text = m_challenge.Description;
        descriptionText.ApplyTheme(normalDescriptionTextTheme);
        
        // Must run after the text and theme are applied, since printedSize depends on both. A
        // printed height of 300 gives 90 + 0.4 × 250 = 190, while 100 gives 110, which is raised
        // to the 180 minimum.
        window.height = Mathf.RoundToInt(Mathf.Max(descTextHeightMinimum, descTextHeightBase + descTextHeightScale * (descriptionText.printedSize.y - descTextHeightSubtract)));

        barWindow.gameObject.SetActive(barVisible);
        countToggleList.gameObject.SetActive(countVisible);
        
        // Clears the timer-fail and strikeout visuals that an earlier failed challenge may have
        // left active.
        timerSprite.gameObject.SetActive(true);
        timerFailSprite.gameObject.SetActive(false);
        failStrikeoutSprite.gameObject.SetActive(false);
        
        if (countVisible)
        {
            // Turns every new toggle off and syncs m_lastCount to 0 for the first comparison in
            // UpdateChallenge.
            UpdateCount(0);
        }
    }

    void UpdateCount(int count)
    {
        // The loop runs over every element, toggling those below count on and the rest off.
        for (int i = 0; i < countToggleList.ElementCount; ++i)
        {
            countToggleList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(i < count, true);
        }

        m_lastCount = count;
    }
    
    private void UpdateChallenge()
    {
        if (m_challenge is Challenge_Count)
        {
            Challenge_Count challengeCount = m_challenge as Challenge_Count;
            
            // Comparing against m_lastCount stops the toggles from being re-animated on every
            // frame.
            if (challengeCount.countRequirements.count > 1 && challengeCount.Count != m_lastCount)
            {
                UpdateCount(challengeCount.Count);
            }
        }
        else
        {
            // Non-count challenges show both the current and the best completion ratio as bar
            // fills.
            barCurrentFillSprite.fillAmount = m_challenge.CompletionRatio;
            barBestFillSprite.fillAmount = m_challenge.BestCompletionRatio;
        }
        
        ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
        
        // This runs every frame. Successful removes any strikeout, Failed switches the timer
        // sprites, and None only restores the normal theme without changing the state.
        switch (clientBlackboard.GetLocalPlayer().challengeStatus)
        {
            case BlackboardPlayer.ChallengeStatus.Successful:
                descriptionText.ApplyTheme(completeDescriptionTextTheme);
                Go.killAllTweensWithTarget(failStrikeoutSprite);
                failStrikeoutSprite.gameObject.SetActive(false);
                m_state.SetState(State.Success);
                break;
            case BlackboardPlayer.ChallengeStatus.Failed:
                descriptionText.ApplyTheme(failDescriptionTextTheme);
                
                // The activeSelf check makes the strikeout grow only once per failure, from
                // minWidth to failStrikeoutWidth over failStrikeoutDuration, instead of restarting
                // every frame.
                if (!failStrikeoutSprite.gameObject.activeSelf)
                {
                    failStrikeoutSprite.gameObject.SetActive(true);
                    failStrikeoutSprite.width = failStrikeoutSprite.minWidth;
                    Go.to(failStrikeoutSprite, failStrikeoutDuration, new GoTweenConfig().intProp("width", failStrikeoutWidth));
                }
                
                timerFailSprite.gameObject.SetActive(true);
                timerSprite.gameObject.SetActive(false);
                
                m_state.SetState(State.Fail);
                break;            
            case BlackboardPlayer.ChallengeStatus.None:
                descriptionText.ApplyTheme(normalDescriptionTextTheme);                
                break;
        }

        if (!clientBlackboard.IsChallengeResolved())
        {
            // Clamped at zero so the fill never goes negative; for example, end 30, now 25 and
            // activeDuration 20 give a fill of 5/20 = 0.25.
            float remainingTime = Mathf.Max(0.0f, clientBlackboard.ChallengeEndTime - clientBlackboard.GetCurrentGameTime());
            timerSprite.fillAmount = remainingTime / m_challenge.multiplayerRequirements.activeDuration;

            // With the default 2.5 s, NearTimeout is entered once 2.5 s or less remain, but never
            // after the challenge has already reached Success or Fail.
            if (remainingTime <= tickingSoundDelay && m_state.State != State.Success && m_state.State != State.Fail)
            {
                m_state.SetState(State.NearTimeout);
            }            
        }
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        // m_challenge is null before the first setup and during a swap's shrink; in both cases no
        // update runs.
        if (m_challenge)
        {
            UpdateChallenge();
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        // Subscribing in Awake means the handler is in place before any SetState call from showing
        // or setup.
        m_state.StateEntered += OnStateEntered;
    }
    
    private void OnStateEntered(State state)
    {
        switch (state)
        {
            case State.Success:
                // When ChallengeFailOnComplete is set, Success plays timeoutSound and Fail plays
                // failedSound; otherwise they play completedSound and timeoutSound.
                SoundManager.Instance.PlaySound(Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete ?
                    timeoutSound : completedSound, SoundGroup.UI);
                break;
            case State.Fail:
                SoundManager.Instance.PlaySound(Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete ? 
                    failedSound : timeoutSound, SoundGroup.UI);
                break;
            case State.NearTimeout:
                SoundManager.Instance.PlaySound(tickingSound, SoundGroup.UI);
                break;
        }
    }
}
