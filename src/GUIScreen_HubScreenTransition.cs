/// <summary>
/// Moves between hub screens through an intermediate transition screen while the hub background
/// changes. TransitionTo either sets the final stack at once when snapping, or places this screen
/// on the stack and stores the target in m_nextScreen. OnUpdate waits until both this screen and
/// the background piece finish transitioning, then pushes the target; when no target is pending it
/// brings back a screen saved in m_poppedScreen with its old background, or otherwise pops itself
/// and hides the background. Camera control goes to the pending screen, or else to the last one
/// shown.
/// </summary>
public class GUIScreen_HubScreenTransition : GUIScreen
{
    /// <summary>
    /// Screen waiting to be pushed once transitions finish; null when nothing is pending.
    /// </summary>
    public GUIScreen m_nextScreen;
    public GUIScreen m_lastScreen;
    /// <summary>
    /// Screen that was current when PopToScreen unwound the stack; OnUpdate uses it together with
    /// m_poppedBackgroundName when no new target is pending.
    /// </summary>
    public GUIScreen m_poppedScreen;
    public string m_poppedBackgroundName;
    public string m_backgroundName;

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget,
        ref CameraTarget currentTarget)
    {
        GUIScreen screen = m_nextScreen ? m_nextScreen : m_lastScreen;
        if (screen)
        {
            return screen.UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
        }
        return false;
    }

    public bool TransitionTo(GUIScreen screen, string backgroundName, bool snap = false,
        bool preserveScreenStack = false)
    {
        // Returns false without changes while the screen manager is blocked or when the target's
        // name matches the current screen's.
        if (!GUIScreenManager.IsBlocked)
        {
            if (GUIScreenManager.CurrentScreen.name != screen.name)
            {
                m_poppedBackgroundName = m_backgroundName;

                if (snap)
                {
                    // title - hub - new - all others
                    if (Get<GUIScreen_Title>().enableWorldHub)
                    {
                        // Builds the whole stack at once, listed from the new screen down to the
                        // title screen, with the hub included only when the world hub is enabled.
                        GUIScreenManager.SetScreens(new GUIScreen[]
                        {
                            screen,
                            this,
                            Get<GUIScreen_Hub>(),
                            Get<GUIScreen_Title>()
                        });
                    }
                    else
                    {
                        GUIScreenManager.SetScreens(new GUIScreen[]
                        {
                            screen,
                            this,
                            Get<GUIScreen_Title>()
                        });
                    }
                    m_lastScreen = screen;
                    m_backgroundName = backgroundName;
                    m_poppedScreen = null;
                    m_nextScreen = null;
                }
                else
                {
                    m_nextScreen = screen;
                    m_backgroundName = backgroundName;

                    // When this screen is already in the stack, the stack is unwound to it and the
                    // screen that was on top is kept in m_poppedScreen.
                    if (GUIScreenManager.IsScreenInStack(this))
                    {
                        // all others - new - [all others below old]
                        m_poppedScreen = GUIScreenManager.CurrentScreen;
                        GUIScreenManager.PopToScreen(this);
                    }
                    else if (preserveScreenStack)
                    {
                        // all others - new - all others
                        m_poppedScreen = null;
                        GUIScreenManager.PushScreen(this);
                    }
                    else if (Get<GUIScreen_Title>().enableWorldHub)
                    {
                        // new - hub - title
                        m_poppedScreen = null;
                        GUIScreenManager.SetScreens(new GUIScreen[]
                        {
                            this,
                            Get<GUIScreen_Hub>(),
                            Get<GUIScreen_Title>()
                        });
                    }
                    else
                    {
                        // new - title
                        m_poppedScreen = null;
                        GUIScreenManager.SetScreens(new GUIScreen[]
                        {
                            this,
                            Get<GUIScreen_Title>()
                        });
                    }
                }

                GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground(backgroundName, snap);

                return true;
            }
        }
        return false;
    }

    public override void OnOpening()
    {
        base.OnOpening();
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    public override void OnClosed()
    {
        base.OnClosed();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        GUIPiece_HubScreenBackground background = GUIPiece.Get<GUIPiece_HubScreenBackground>();
        // Nothing advances until both this screen and the background have finished their
        // transitions.
        if (!IsTransitioning && !background.IsTransitioning)
        {
            // With no new target, the screen popped earlier is brought back along with the
            // background it had before.
            if (!m_nextScreen && m_poppedScreen)
            {
                m_nextScreen = m_poppedScreen;
                m_backgroundName = m_poppedBackgroundName;
                m_poppedScreen = null;

                background.ShowBackground(m_backgroundName, false);
            }

            if (m_nextScreen)
            {
                m_lastScreen = m_nextScreen;
                m_nextScreen = null;

                GUIScreenManager.PushScreen(m_lastScreen);
            }
            else
            {
                // With neither a target nor a popped screen, this screen leaves the stack and the
                // background is hidden as world rendering is turned back on.
                GUIScreenManager.PopScreen();
                background.EnableWorldRenderingAndHide();
            }
        }
    }

    public override void OnClosing()
    {
        base.OnClosing();
    }
}
