/*
 * Simulates an account: when a player id is stored in PlayerPrefs, authentication succeeds or
 * fails after a random delay, and a stored flag lets Awake sign in again on the next run. The
 * identity token is a fixed non-empty string, so once authenticated Link goes straight to queuing
 * the link task.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineAccount_Test : OnlineAccount
{
	public bool testAuthorisationFailed;
	public FloatRange authenticateDelay = new FloatRange( 0.5f, 2.0f );
	public bool allowManualAuthenticate = true;
	public bool autoReauthenticate = true;
	public List<String> fakeFriendIds = new List<String>();

	/// <summary>
	/// All three keys include accountType, so test accounts of different types keep separate stored
	/// state.
	/// </summary>
	public String WasAuthenticatedKey { get { return "account_test_authtenticated_" + accountType; } }
	public String PlayerIdKey { get { return "account_test_id_" + accountType; } }
	public String PlayerNameKey { get { return "account_test_name_" + accountType; } }
	
	private Dictionary<String,String> m_extraUserData = new Dictionary< string, string >();

	#region OnlineAccount

	public override String VerifyIdentityToken
	{
		get { return "fake_access_token"; }
	}

	public override String AccountName
	{
		get { return PlayerPrefs.GetString( PlayerNameKey ); }
	}

	public override String AccountId
	{
		get { return PlayerPrefs.GetString( PlayerIdKey ); }
	}

	public override List<String> FriendAccountIds
	{
		get { return fakeFriendIds; }
	}

	public override Dictionary<String,String> ExtraUserData
	{
		get { return m_extraUserData; }
	}

	/// <summary>
	/// Fails at once when no id is stored; otherwise the timer restarts, so repeated calls produce
	/// one DelayedAuthenticate.
	/// </summary>
	protected override void DoAuthenticate()
	{
		if( String.IsNullOrEmpty( AccountId ) )
		{
			HandleAuthenticateFailed( "No account id" );
		}
		else
		{
			CancelInvoke( "DelayedAuthenticate" );

			Invoke( "DelayedAuthenticate", authenticateDelay.GetRandomValue() );	
		}
	}

	/// <summary>
	/// Deleting the flag stops Awake from authenticating on the next run; any pending delayed
	/// authenticate is cancelled first.
	/// </summary>
	protected override void DoDeauthenticate()
	{
		PlayerPrefs.DeleteKey( WasAuthenticatedKey );
		CancelInvoke( "DelayedAuthenticate" );

		HandleDeauthenticate();
	}

	protected override void DoSetAchievementProgress( OnlineAchievement achievement, int value, int total )
	{
	}

	protected override void DoUnlockAchievement( OnlineAchievement achievement )
	{
	}
	#endregion

	void DelayedAuthenticate()
	{
		if( !testAuthorisationFailed )
		{
			PlayerPrefs.SetInt( WasAuthenticatedKey, 1 );

			HandleAuthenticateSucceeded();
		}
		else
		{
			HandleAuthenticateFailed( "Test fail" );
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_extraUserData[ "dummy" ] = "1";

		if( autoReauthenticate && PlayerPrefs.HasKey( WasAuthenticatedKey ) )
		{
			DoAuthenticate();
		}
	}
}
