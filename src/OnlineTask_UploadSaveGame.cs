/*
 * The online task that uploads the save game.
 */
using UnityEngine;
using System;

/// <summary>
/// Posts the current save game as binary with the token of the server copy it replaces. The
/// server answers with the token of the new copy in the x-game-save-token header, or with a
/// data conflict when the token is not its latest.
/// </summary>
public class OnlineTask_UploadSaveGame : OnlineTask
{
    // Public Members

    public string Token { get { return m_token; } }

    // Constructors / Destructors / Info

    public OnlineTask_UploadSaveGame(string token)
    {
        m_token = token;
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.UploadSaveGame; }
    }

    public override string Url
    {
        get { return "/savegame/save?token=" + Uri.EscapeDataString(m_token ?? string.Empty); }
    }

    // Protected Methods

    protected override void DoProcess()
    {
        OnlineClient.Instance.Post(Url, SaveGameManager.CurrentSaveGame.ToBytes(), OnRequestFinished);
    }

    protected override void DoHandleRequestSuccess()
    {
        if (ResponseHeaders == null || !ResponseHeaders.ContainsKey(OnlineClient.ResponseHeaderSaveToken))
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
            return;
        }

        m_token = ResponseHeaders[OnlineClient.ResponseHeaderSaveToken];

        Finish();
    }

    public override string ToString()
    {
        return base.ToString() + " - " + Token;
    }

    // Private Members

    private string m_token;
}
