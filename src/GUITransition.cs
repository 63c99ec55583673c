/*
 * Animates a UI object between hidden and shown looks (local position, uniform scale, and either
 * full color or alpha only) with Go tweens, and tracks a four-state machine. Awake compares each
 * show/hide pair to decide which properties animate, then applies the hidden look; Start snaps to
 * hidden unless something has already called Show. Show and Hide start the tweens, play a
 * transition sound, set a timer and return its length. Update counts the timer down in unscaled
 * time and snaps to the final state, so finishing does not depend on the tweens. ExecuteInEditMode
 * makes it run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUITransition : MonoBehaviour
{
    enum State
    {
        Hidden,
        Showing,
        Shown,
        Hiding
    }

    /// <summary>
    /// Only one of these two is looked up in Awake, depending on whether color or alpha animates;
    /// the other stays null.
    /// </summary>
    UIWidget        m_colorWidget;
    UIRect          m_alphaRect;

    bool            m_animatePosition   = false;
    bool            m_animateScale      = false;
    bool            m_animateColor      = false;
    bool            m_animateAlpha      = false;

    /// <summary>
    /// Normal flow is Hidden, Showing, Shown, Hiding, Hidden; the Snap methods jump straight to
    /// Shown or Hidden.
    /// </summary>
    State           m_state             = State.Hidden;

    float           m_timer             = 0.0f;

    public bool     autoShow            = true;

    public float    showDelay           = 0.0f;
    public float    showDuration        = 0.5f;
    public float    hideDuration        = 0.5f;

    public Vector3  showPos             = Vector3.zero;
    public Vector3  hidePos             = Vector3.zero;

    public float    showScale           = 1.0f;
    public float    hideScale           = 1.0f;

    public Color    showColor           = Color.white;
    public Color    hideColor           = Color.white;

    public TransitionSoundType soundType = TransitionSoundType.Silent;

    public bool deactivateOnHide        = true;

    public GoEaseType easeType          = GoEaseType.QuadOut;

    public bool IsShowing
    {
        get { return m_state == State.Showing || m_state == State.Shown; }
    }
    public bool IsShown
    {
        get { return m_state == State.Shown; }
    }
    public bool IsHidden
    {
        get { return m_state == State.Hidden; }
    }
    public bool IsTransitioning
    {
        get { return m_state == State.Showing || m_state == State.Hiding; }
    }

    public float Show()
    {
        // Calling Show while Showing or Shown returns 0 and restarts nothing.
        if (IsShowing) {
            return 0.0f;
        }
        else if (showDuration <= 0.0f) {
            SnapShow();
            return 0.0f;
        }

        m_state = State.Showing;
        // The object is activated before the tweens start so that they and Update can run.
        gameObject.SetActive(true);

        Go.killAllTweensWithTarget(transform);

        if (m_animatePosition) {
            // Start values are reset to the hidden look, so Show always plays from hidden, even
            // when it interrupts a Hide.
            transform.localPosition = hidePos;
            Go.to(transform, showDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .localPosition(showPos)
                .setDelay(showDelay));
        }
        if (m_animateScale) {
            transform.localScale = Vector3.one * hideScale;
            Go.to(transform, showDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .scale(showScale)
                .setDelay(showDelay));
        }
        // Alpha and color are mutually exclusive; CheckShouldAnimateParams never sets both.
        if (m_animateAlpha) {
            Go.killAllTweensWithTarget(m_alphaRect);
            m_alphaRect.alpha = hideColor.a;
            Go.to(m_alphaRect, showDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .floatProp("alpha", showColor.a)
                .setDelay(showDelay));
        }
        else if (m_animateColor) {
            Go.killAllTweensWithTarget(m_colorWidget);
            m_colorWidget.color = hideColor;
            Go.to(m_colorWidget, showDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .colorProp("color", showColor)
                .setDelay(showDelay));
        }

        SoundManager.Instance.PlaySound(SoundManager.Instance.GetTransitionShowSound(soundType), SoundGroup.UI);

        // The timer covers delay plus duration, e.g. 0.5 + 0.2 gives 0.7 s before Update snaps to
        // Shown.
        m_timer = showDuration + showDelay;
        return m_timer;
    }

    public void SnapShow()
    {
        m_state = State.Shown;
        gameObject.SetActive(true);

        Go.killAllTweensWithTarget(transform);

        if (m_animatePosition) {
            transform.localPosition = showPos;
        }
        if (m_animateScale) {
            transform.localScale = Vector3.one * showScale;
        }
        if (m_animateAlpha) {
            Go.killAllTweensWithTarget(m_alphaRect);
            m_alphaRect.alpha = showColor.a;
        }
        else if (m_animateColor) {
            Go.killAllTweensWithTarget(m_colorWidget);
            m_colorWidget.color = new Color(1.0f-showColor.r, 1.0f-showColor.g, 1.0f-showColor.b, 1.0f-showColor.a);
            m_colorWidget.color = showColor;
        }
    }

    public float Hide()
    {
        // Returns 0 when Hiding or Hidden. Unlike Show, Hide tweens from the current values, so it
        // can interrupt a Showing transition midway.
        if (!IsShowing) {
            return 0.0f;
        }
        else if (hideDuration <= 0.0f) {
            SnapHide();
            return 0.0f;
        }

        Go.killAllTweensWithTarget(transform);

        if (m_animatePosition) {
            Go.to(transform, hideDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .localPosition(hidePos));
        }
        if (m_animateScale) {
            Go.to(transform, hideDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .scale(hideScale));
        }
        if (m_animateAlpha) {
            Go.killAllTweensWithTarget(m_alphaRect);
            Go.to(m_alphaRect, hideDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .floatProp("alpha", hideColor.a));
        }
        else if (m_animateColor) {
            Go.killAllTweensWithTarget(m_colorWidget);
            Go.to(m_colorWidget, hideDuration, new GoTweenConfig()
                .setEaseType(easeType)
                .colorProp("color", hideColor));
        }

        m_state = State.Hiding;

        SoundManager.Instance.PlaySound(SoundManager.Instance.GetTransitionHideSound(soundType), SoundGroup.UI);

        // Hide has no delay, so the timer is just hideDuration.
        m_timer = hideDuration;
        return m_timer;
    }

    public void SnapHide()
    {
        Go.killAllTweensWithTarget(transform);

        if (m_animatePosition) {
            transform.localPosition = hidePos;
        }
        if (m_animateScale) {
            transform.localScale = Vector3.one * hideScale;
        }
        if (m_animateAlpha) {
            Go.killAllTweensWithTarget(m_alphaRect);
            m_alphaRect.alpha = hideColor.a;
        }
        else if (m_animateColor) {
            Go.killAllTweensWithTarget(m_colorWidget);
            m_colorWidget.color = hideColor;
        }

        // By default, hidden objects are deactivated, which also stops their Update.
        if (deactivateOnHide) {
            gameObject.SetActive(false);
        }
        m_state = State.Hidden;
    }

    public void FinishHide()
    {
    }

    public float SetVisible(bool show, bool snap=false)
    {
        if (show) {
            if (snap) {
                SnapShow();
                return 0.0f;
            }
            else {
                return Show();
            }
        }
        else {
            if (snap) {
                SnapHide();
                return 0.0f;
            }
            else {
                return Hide();
            }
        }
    }
    
    void CheckShouldAnimateParams()
    {
        // Unity's Vector3 comparison is approximate, so nearly equal positions count as equal and
        // do not animate.
        m_animatePosition   = showPos != hidePos;
        m_animateScale      = showScale != hideScale;
        // Any RGB difference animates the full color and alpha with it; alpha-only mode is used
        // just when RGB match and alpha differs.
        m_animateColor      = showColor.r != hideColor.r || showColor.g != hideColor.g || showColor.b != hideColor.b;
        m_animateAlpha      = !m_animateColor && showColor.a != hideColor.a;
    }
    
    void Awake()
    {
        CheckShouldAnimateParams();

        // get the rect for alpha control
        if (m_animateAlpha) {
            // The flags are computed only here, so changing show or hide values later does not
            // change which properties animate.
            m_alphaRect = GetComponent<UIRect>();
        }
        else if (m_animateColor) {
            m_colorWidget = GetComponent<UIWidget>();
        }

        if (m_animatePosition) {
            transform.localPosition = hidePos;
        }
        if (m_animateScale) {
            transform.localScale = Vector3.one * hideScale;
        }
        if (m_animateAlpha) {
            m_alphaRect.alpha = hideColor.a;
        }
        else if (m_animateColor) {
            m_colorWidget.color = hideColor;
        }
    }

    void Start()
    {
        // Show may already have run before Start, for example right after the object was created,
        // and must not be overridden.
        if (m_state != State.Showing && m_state != State.Shown) {
            SnapHide();
        }
    }
    
    void Update()
    {
        switch (m_state) {
        case State.Showing:
            {
                // Unscaled time lets transitions finish while Time.timeScale is 0, for example
                // during a pause.
                m_timer -= Time.unscaledDeltaTime;
                if (m_timer <= 0.0f) {
                    SnapShow();
                }
            }
            break;
        case State.Hiding:
            {
                m_timer -= Time.unscaledDeltaTime;
                if (m_timer <= 0.0f) {
                    SnapHide();
                }
            }
            break;
        }
    }
}
