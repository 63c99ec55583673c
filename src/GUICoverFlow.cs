/*
 * Shows one page at a time out of Count, each built when needed by the CreateInstanceFunc passed
 * to Init. Changing the index slides the current page out and the new one in with Go tweens,
 * toward prevOffset or nextOffset depending on which way the index moved. The old page is
 * destroyed when its exit tween completes.
 */
using UnityEngine;

public class GUICoverFlow : MonoBehaviour
{
    public delegate GameObject CreateInstanceFunc(int index, Transform parent);

    /// <summary>
    /// Offsets are fractions of GUIUtils.UISize: initialOffset (0, 1) is one full UI height up, and
    /// prevOffset (-1, 0) is one width to the left.
    /// </summary>
    public Vector2 initialOffset = new Vector2(0.0f, 1.0f);
    public Vector2 showOffset = new Vector2(0.0f, 0.0f);

    public Vector2 prevOffset = new Vector2(-1.0f, 0.0f);
    public Vector2 nextOffset = new Vector2( 1.0f, 0.0f);

    public float showDuration = 0.5f;
    public float hideDuration = 0.5f;

    public float hideScale = 0.75f;
    public bool animatePanelAlpha = true;


    public TransitionSoundType soundType = TransitionSoundType.Normal;

    CreateInstanceFunc m_createInstanceFunc;

    /// <summary>
    /// Stays -1 until the first page is created. Hide leaves it unchanged, so Show() without an
    /// index reopens the same page.
    /// </summary>
    int m_index = -1;
    int m_count;

    GameObject m_instance;

    void Awake()
    {
    }

    public int Count
    {
        get { return m_count; }
        set { m_count = value; }
    }

    public int Index
    {
        get { return m_index; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    /// <summary>
    /// Must run before any Show that creates a page, because Show calls the stored function without
    /// checking it.
    /// </summary>
    public void Init(CreateInstanceFunc createInstanceFunc)
    {
        m_createInstanceFunc = createInstanceFunc;
    }

    public void Show(bool forceRecreate = false)
    {
        Show(m_index, forceRecreate);
    }

    public void Show(int index, bool forceRecreate = false)
    {
        SetIndex(index, forceRecreate);
    }

    public void Hide()
    {
        Hide(GetOffsetPos(initialOffset));
    }

    void SetIndex(int newIndex, bool forceRecreate)
    {
        newIndex = Mathf.Clamp(newIndex, 0, m_count - 1);

        // With no page on screen, the new one enters from initialOffset. The exit position is
        // unused in that case because Hide returns early.
        if (m_index == -1 || !m_instance) {
            Show(newIndex, GetOffsetPos(initialOffset), GetOffsetPos(initialOffset));
        }
        else if (newIndex > m_index) {
            // Moving forward, the old page leaves toward prevOffset and the new one arrives from
            // nextOffset; moving backward mirrors this. An unchanged index does nothing unless
            // forceRecreate is set.
            Show(newIndex, GetOffsetPos(prevOffset), GetOffsetPos(nextOffset));
        }
        else if (newIndex < m_index) {
            Show(newIndex, GetOffsetPos(nextOffset), GetOffsetPos(prevOffset));
        }
        else if (forceRecreate) {
            Show(newIndex, GetOffsetPos(prevOffset), GetOffsetPos(nextOffset));
        }
    }

    void Show(int pageIndex, Vector3 exitPos, Vector3 entrancePos) {
        Hide(exitPos);

        // Only create a page that exists.
        if (pageIndex < m_count) {
            m_instance = m_createInstanceFunc(pageIndex, transform);
            m_instance.transform.localPosition = entrancePos;
            // The page starts shrunk to hideScale and tweens to full scale at showOffset over
            // showDuration.
            m_instance.transform.localScale = Vector3.one * hideScale;
            m_index = pageIndex;

            Go.to(m_instance.transform, showDuration, new GoTweenConfig()
                .localPosition(GetOffsetPos(showOffset))
                .scale(1.0f)
                .setEaseType(GoEaseType.QuintOut));

            // Transition panel alpha.
            if (animatePanelAlpha)
            {
                var panel = m_instance.GetComponent<UIPanel>();
                if (panel)
                {
                    panel.alpha = 0;
                    Go.to(panel, showDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(GoEaseType.QuintOut));
                }
            }

            SoundManager.Instance.PlaySound(SoundManager.Instance.GetTransitionShowSound(soundType), SoundGroup.UI);
        }
    }

    // Kill and destroy instance.
    void Hide(Vector3 exitPos)
    {
        if (!m_instance)
        {
            return;
        }

        // Local copy so the completion callback destroys this page even after m_instance has been
        // cleared or replaced.
        var instance = m_instance;

        // Stops a show tween that is still running so it cannot fight the exit tween.
        Go.killAllTweensWithTarget(m_instance.transform);

        Go.to(m_instance.transform, hideDuration, new GoTweenConfig()
            .localPosition(exitPos)
            .scale(hideScale)
            .setEaseType(GoEaseType.QuintOut)
            .onComplete((t) => {
            Destroy(instance);
        }));

        // Transition panel alpha.
        if (animatePanelAlpha)
        {
            var panel = m_instance.GetComponent<UIPanel>();
            if (panel)
            {
                Go.to(panel, hideDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(GoEaseType.QuintOut));
            }
        }

        SoundManager.Instance.PlaySound(SoundManager.Instance.GetTransitionHideSound(soundType), SoundGroup.UI);

        // Cleared at once, so HasInstance is false while the old page is still animating out.
        m_instance = null;
    }

    Vector3 GetOffsetPos(Vector2 offset)
    { 
        var size = GUIUtils.UISize;
        return new Vector3(size.x * offset.x, size.y * offset.y);
    }
}
