/*
 * OnTrickShotAvailable calls ShowMessagesAndComplete only when no pause trick shot is running, the
 * trick shot manager is Offering or Idle, and the commentator is not already on screen.
 */
using UnityEngine;

public class Comment_TrickShot : Comment {

    private void OnTrickShotAvailable()
    {
        if (!TrickShotManager.Instance.IsTakingPauseTrickShot)
        {
            if (TrickShotManager.Instance.CurrentState == TrickShotManager.State.Offering || TrickShotManager.Instance.CurrentState == TrickShotManager.State.None)
            {
                if (!CommentManager.Instance.IsShowingCommentator)
                {
                    ShowMessagesAndComplete();
                }
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
