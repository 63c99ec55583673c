/*
 * Links an external OnlineAccount to the player by posting its identity and verification fields.
 * If the reply carries an "error" field, the task records both conflicting players, clears the
 * resolution and calls Restart instead of finishing. On the next start, DoStart holds while the
 * resolution is None; on Abort it unlinks the account and finishes; on the other choices it posts
 * again with a resolve flag. A reply without an error yields ResultPlayer and finishes.
 */
using UnityEngine;
using System;
using System.Collections;

public class OnlineTask_LinkAccount : OnlineTask
{
    /// <summary>
    /// None means the player has not chosen yet; Abort cancels the link; CurrentPlayer and
    /// OtherPlayer select which side to keep.
    /// </summary>
    public enum ConflictResolution
    {
        None,
        Abort,
        CurrentPlayer,
        OtherPlayer
    }

    // Constructors / Destructors / Info

    public OnlineTask_LinkAccount(OnlineAccount account)
    {
        m_account = account;
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LinkAccount; }
    }

    public override string Url
    {
        get { return "/linkaccount"; }
    }

    public OnlineAccount Account
    {
        get { return m_account; }
    }

    public OnlinePlayer ResultPlayer
    {
        get { return m_resultPlayer; }
    }

    public bool HasConflict
    {
        get; private set;
    }

    public OnlinePlayer CurrentConflictPlayer
    {
        get; private set;
    }

    public OnlinePlayer OtherConflictPlayer
    {
        get; private set;
    }

    public ConflictResolution CurrentConflictResolution
    {
        get; private set;
    }

    // Public Methods

    public void ResolveConflict(ConflictResolution conflictResolution)
    {
        // Only stores the choice and neither restarts nor processes the task; the next Start reads
        // it in DoStart and GetPostData.
        CurrentConflictResolution = conflictResolution;
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        // Account fields are read when the post is built, so a retried request sends their current
        // values.
        hashtable["acc_type"] = m_account.accountType;
        hashtable["acc_id"] = m_account.AccountId;
        hashtable["acc_name"] = m_account.AccountName;
        hashtable["extradata"] = m_account.ExtraUserData;

        // None and Abort add no resolve flag.
        if (CurrentConflictResolution == ConflictResolution.CurrentPlayer)
        {
            hashtable["resolve_use_mine"] = true;
        }
        else if (CurrentConflictResolution == ConflictResolution.OtherPlayer)
        {
            hashtable["resolve_use_other"] = true;
        }

        string verifyIdentityToken = m_account.VerifyIdentityToken;

        // acc_verify is sent only when non-empty, while the public key URL, timestamp and salt are
        // always sent.
        if (!string.IsNullOrEmpty(verifyIdentityToken))
        {
            hashtable["acc_verify"] = verifyIdentityToken;
        }

        hashtable["acc_public_key_url"] = m_account.VerifyPublicKeyURL;
        hashtable["acc_timestamp"] = m_account.VerifyTimestamp;
        hashtable["acc_salt"] = m_account.VerifySalt;

        return hashtable;
    }

    protected override void DoStart()
    {
        // Returns without calling Process, so the task stays Waiting until ResolveConflict and
        // another Start.
        if (HasConflict && CurrentConflictResolution == ConflictResolution.None)
        {
            // Wait here until the conflicting accounts are resolved, which
            // should then restart this account.
        }
        else if (HasConflict && CurrentConflictResolution == ConflictResolution.Abort)
        {
            // The task finishes without a new request, so LastResult keeps the result of the
            // response that reported the conflict.
            m_account.ManualUnlink();

            Finish();
        }
        else
        {
            Process();
        }
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            Hashtable hashtable = (Hashtable)ResultObj;

            string error = HashtableUtils.GetString(hashtable, "error", string.Empty);

            // Any non-empty error string is treated as an account conflict, whatever its text.
            if (!string.IsNullOrEmpty(error))
            {
                HasConflict = true;
                CurrentConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(hashtable, "player"));
                OtherConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(hashtable, "other_player"));
                // Reset so that a choice from an earlier round is not reused against the new
                // conflicting players.
                CurrentConflictResolution = ConflictResolution.None;

                // Restart sets Waiting and raises Restarted; the task does not finish here.
                Restart();
            }
            else
            {
                Hashtable playerData = HashtableUtils.GetHashtable(hashtable, "player");

                m_resultPlayer = new OnlinePlayer(playerData);

                Finish();
            }
        }
        catch (Exception)
        {
            // A body that is not a hashtable, or a failure while building either player, aborts
            // with UnexpectedResponse.
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    public override string ToString()
    {
        return base.ToString() + " - " + m_account.accountType;
    }

    // Private Members

    private OnlineAccount m_account;
    private OnlinePlayer m_resultPlayer;
}
