/*
 * Downloads the cloud save: the body holds the serialized bytes, and the header
 * "x-game-save-token" holds the token. Body and token must be present together or absent together;
 * when both are absent, the task yields a new empty SaveGame and an empty token. When the
 * downloaded save's Id differs from the current save's Id, a successful response leaves the task
 * unfinished until ResolveIdConflict sets Overwrite mode and finishes it.
 */
using UnityEngine;

public class OnlineTask_DownloadSaveGame : OnlineTask
{
    // Public Members

    public string Token { get { return m_token; } }
    public SaveGame SaveGame { get { return m_saveGame; } }
    public SaveGameMergeMode MergeMode { get { return m_mergeMode; } }
    /// <summary>
    /// Keeps the enum's default value unless ResolveIdConflict sets it.
    /// </summary>
    private SaveGameMergeMode m_mergeMode;

    // Constructors / Destructors / Info

    public OnlineTask_DownloadSaveGame()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.DownloadSaveGame; }
    }

    public override string Url
    {
        get { return "/savegame/load"; }
    }

    public bool HasIdConflict
    {
        // A conflict needs both ids to be non-empty and different; an empty id on either side
        // never counts as a conflict.
        get { return m_saveGame != null && !string.IsNullOrEmpty(m_saveGame.Id) && !string.IsNullOrEmpty(SaveGameManager.CurrentSaveGame.Id) && m_saveGame.Id != SaveGameManager.CurrentSaveGame.Id; }
    }

    // Public Methods

    public void ResolveIdConflict()
    {
        // Overwrite is the only resolution this task offers; it then finishes the task, which is
        // waiting on the conflict.
        m_mergeMode = SaveGameMergeMode.Overwrite;

        Finish();
    }

    // Protected Methods

    protected override void DoHandleRequestSuccess()
    {
        // The body is parsed only while no save is stored; once a save is stored, a later call
        // goes straight to the conflict check.
        if (m_saveGame == null)
        {
            if (ResponseHeaders == null)
            {
                Abort(OnlineClient.Result.UnexpectedResponse);
                return;
            }

            if (!ResponseHeaders.ContainsKey("x-game-save-token"))
            {
                Abort(OnlineClient.Result.UnexpectedResponse);
                return;
            }

            // A body that is not a byte array throws InvalidCastException, which the base handler
            // catches, finishing the task with Unknown.
            byte[] saveGameSerialized = (byte[])ResultObj;
            string token = ResponseHeaders["x-game-save-token"];

            if (saveGameSerialized != null && saveGameSerialized.Length > 0 && !string.IsNullOrEmpty(token))
            {
                SaveGame saveGame = new SaveGame();

                // On a failed parse, an analytics event is sent and the task aborts with
                // UnexpectedResponse.
                if (!saveGame.Load(saveGameSerialized))
                {
                    AnalyticsManager.SendEvent("online_savegame_error");

                    Abort(OnlineClient.Result.UnexpectedResponse);
                    return;
                }

                m_saveGame = saveGame;
                m_token = token;
            }
            else if ((saveGameSerialized == null || saveGameSerialized.Length == 0) && string.IsNullOrEmpty(token))
            {
                m_saveGame = new SaveGame();
                m_token = token;
            }
            else
            {
                // Reached when a body arrives without a token, or a token without a body.
                Abort(OnlineClient.Result.UnexpectedResponse);
                return;
            }
        }

        // On a conflict, the method returns without Finish, so the status stays Processing.
        if (HasIdConflict)
        {
            // Wait here until the ID conflict is resolved.
        }
        else
        {
            Finish();
        }
    }

    public override string ToString()
    {
        return base.ToString() + " - " + Token + ", " + HasIdConflict;
    }

    // Private Members

    private string m_token = null;
    private SaveGame m_saveGame = null;
}
