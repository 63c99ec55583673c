/*
 * Fades the screen out on opening, then waits until the fade has finished, no transition is
 * running and a delay has passed. It then asks the current save download task to resolve its id
 * conflict, or returns to the title screen if no such task exists.
 */
using UnityEngine;

public class GUIScreen_SaveGameConflict : GUIScreen
{
    public GUITransition loadingTransition;
    public float delayBeforeResolve = 2.0f;

    private bool m_hasFadedOut = false;

    public bool ShouldShow
    {
        get
        {
            OnlineTask_DownloadSaveGame task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;

            return task != null && task.HasIdConflict;
        }
    }

    private void OnFadedOut()
    {
        m_hasFadedOut = true;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        // Cleared so each opening waits for its own fade callback.
        m_hasFadedOut = false;

        ScreenTransitionManager.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // With delayBeforeResolve at 2.0, resolution waits at least two seconds after opening as
        // well as for OnFadedOut.
        if (m_hasFadedOut && !IsTransitioning && TimeSinceOpen > delayBeforeResolve)
        {
            OnlineTask_DownloadSaveGame task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;

            if (task != null)
            {
                task.ResolveIdConflict();
            }
            else
            {
                // Show title screen - something went wrong
                GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
            }
        }
    }
}
