/*
 * Base component for an external account that authenticates with a provider and is then linked to
 * the online player. Link starts authentication when needed; derived classes do the provider work
 * in the Do* overrides and report back through the Handle* methods, which clear the processing
 * flag and on success call Link again. Once the account is authenticated and has an identity
 * token, linking runs as an OnlineTask_LinkAccount on OnlineManager, and the task callback sets
 * IsLinked. The user's last Link or Unlink choice is kept in PlayerPrefs and decides whether a
 * manager login links automatically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class OnlineAccount : MonoBehaviour
{
	/// <summary>
	/// The Conditional attribute removes every call to this at compile time unless LOCAL_DEBUG is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	protected void LocalLog(String format, params System.Object[] args)
	{
	}

	/// <summary>
	/// Stored as an int by LastUserIntent; None being 0 matches what PlayerPrefs.GetInt returns for
	/// a missing key.
	/// </summary>
	public enum UserIntent
	{
		None = 0,
		Link,
		Unlink
	}


	/// <summary>
	/// Shared by all accounts and raised from the IsLinked setter only when the value actually
	/// changes.
	/// </summary>
	public static System.Action<OnlineAccount> Linked;
	public static System.Action<OnlineAccount> Unlinked;

	private static List<OnlineAccount> s_instances = new List<OnlineAccount>();

	#region Static
	public static List<OnlineAccount> Instances
	{
		get { return s_instances; }
	}
	#endregion

	public string accountType;
	public string iconName;
	public string displayName;
	/// <summary>
	/// Awake clones each template as a child of this object and keeps the clones, so this array
	/// must be set before Awake.
	/// </summary>
	public OnlineAchievementWithId[] achievements;
	public OnlineAccountLeaderboard[] leaderboards;
	public OnlineStatisticWithId[] statistics;

	/// <summary>
	/// Built in Awake as user_intent_ plus the GameObject name, so two accounts whose objects share
	/// a name share one stored intent.
	/// </summary>
	private string m_lastUserIntentKey;

	private List<OnlineAchievement> m_achievementInstances = new List<OnlineAchievement>();
	private List<OnlineStatistic> m_statisticInstances = new List<OnlineStatistic>();
	/// <summary>
	/// Set just before a Do* hook is called and cleared by the matching Handle* callback.
	/// </summary>
	private bool m_isProcessing;
	private bool m_isAuthenticated;
	private bool m_isLinked;
	/// <summary>
	/// Kept from the latest Link call so HandleAuthenticateSucceeded can relink with the same
	/// permission choice once authentication completes.
	/// </summary>
	private bool m_canRequestPermissions;
	/// <summary>
	/// InProgress means no error to HasError; ClearError, ManualUnlink and HandleDeauthenticate
	/// reset it to that.
	/// </summary>
	private OnlineClient.Result m_lastResult;
	private string m_lastAuthFailReason;


	public OnlineClient.Result LastResult { get { return m_lastResult; } }
	public string LastAuthFailReason { get { return m_lastAuthFailReason; } }

	public UserIntent LastUserIntent
	{
		get
		{ 
			// Any stored value other than the Link or Unlink codes reads back as None.
			int data = PlayerPrefs.GetInt( m_lastUserIntentKey );
			if( data == (int)UserIntent.Link ) 
			{
				return UserIntent.Link;
			}
			else if( data == (int)UserIntent.Unlink )
			{
				return UserIntent.Unlink;
			}

			return UserIntent.None;
		} 
		set
		{
			PlayerPrefs.SetInt( m_lastUserIntentKey, (int)value );
		} 
	}

	public bool IsLinked
	{
		get { return m_isLinked; } 
		private set 
		{
			if( value != m_isLinked )
			{
				m_isLinked = value;
				if( value ) 
				{ 
					if( Linked != null ) { Linked( this ); }
				}
				else
				{
					if ( Unlinked != null ) { Unlinked( this ); }
				}
			}
		} 
	}

	public bool IsProcessing
	{
		get 
		{
			// Also true while a link task for this account is queued, which m_isProcessing does
			// not track.
			return m_isProcessing || OnlineManager.Instance.FindTask<OnlineTask_LinkAccount>( (t) => t.Account == this ) != null;
		} 
	}

	public bool HasError
	{
		// Example: a failed identity-token request leaves m_lastResult at InProgress, but the
		// stored reason "Validation error" still makes this true.
		get { return !m_isProcessing && ( ( m_lastResult != OnlineClient.Result.OK && m_lastResult != OnlineClient.Result.InProgress ) || !String.IsNullOrEmpty( m_lastAuthFailReason ) ); }
	}

	public bool IsAuthenticated
	{
		get { return m_isAuthenticated; }
	}
		
	public virtual String VerifyIdentityToken
	{
		get { return String.Empty; }
	}

	public virtual String VerifyPublicKeyURL
	{
		get { return String.Empty; }
	}

	public virtual String VerifyTimestamp
	{
		get { return String.Empty; }
	}

	public virtual String VerifySalt
	{
		get { return String.Empty; }
	}

	public virtual String AccountName
	{
		get { return String.Empty; }
	}

	public virtual String AccountId
	{
		get { return String.Empty; }
	}

	public virtual List<String> FriendAccountIds
	{
		get { return new List<String>(); }
	}

	public virtual Dictionary<String, String> ExtraUserData
	{
		get { return new Dictionary<String, String>(); }
	}

	public virtual bool ShouldAutoAuthenticate
	{
		get { return true; }
	}

	public virtual bool CanShowAccountHome
	{
		get { return false; }
	}

	public virtual bool CanShowWebPage
	{
		get { return false; }
	}

	public virtual bool CanShowAchievements
	{
		get { return ( achievements.Length > 0 ); }
	}

	public virtual bool CanShowLeaderboards
	{
		get { return ( leaderboards.Length > 0 ); }
	}

	public virtual bool CanShowQuests
	{
		get { return false; }
	}

	public virtual int NumberOfOpenQuests
	{
		get { return 0; }
	}

	protected virtual void DoAuthenticate()
	{
		// to be implemented in derived classes
	}

	protected virtual void DoDeauthenticate()
	{
		// to be implemented in derived classes
	}

	/// <summary>
	/// Default only checks whether the derived class already exposes a token and reports the
	/// outcome at once; success leads back into Link.
	/// </summary>
	protected virtual void DoRequestIdentityToken()
	{
		if( !String.IsNullOrEmpty( VerifyIdentityToken ) )
		{
			HandleRequestIdentityTokenSucceeded();
		}
		else
		{
			HandleRequestIdentityTokenFailed( "Validation error" );
		}
	}

	protected virtual void DoShowAccountHome()
	{
		// to be implemented in derived classes
	}

	protected virtual void DoShowWebPage()
	{
		// to be implemented in derived classes
	}
		
	protected virtual void DoSetAchievementProgress( OnlineAchievement achievement, int value, int total )
	{
		// to be implemented in derived classes
	}

	protected virtual void DoUnlockAchievement( OnlineAchievement achievement ) 
	{
		// to be implemented in derived classes
	}

	protected virtual void DoShowAchievements()
	{
		// to be implemented in derived classes
	}
		
	protected virtual void DoSubmitHighScore( OnlineAccountLeaderboard leaderboard, int score )
	{
		// to be implemented in derived classes
	}
		
	protected virtual void DoShowLeaderboards()
	{
		// to be implemented in derived classes
	}

	protected virtual void DoShowLeaderboard( OnlineAccountLeaderboard leaderboard )
	{
		// to be implemented in derived classes
	}
		
	protected virtual void DoIncrementStatistic( OnlineStatistic statistic, int amount )
	{
		// to be implemented in derived classes
	}

	protected virtual void DoShowQuests()
	{
		// to be implemented in derived classes
	}

	/// <summary>
	/// Ignored while processing, so the state of an operation in flight is not wiped.
	/// </summary>
	public void ClearError()
	{
		if( !m_isProcessing )
		{
			m_lastResult = OnlineClient.Result.InProgress;
			m_lastAuthFailReason = string.Empty;
		}
	}
		
	/// <summary>
	/// Saving the Link intent first makes later logins relink automatically; the forced relink may
	/// ask for permissions.
	/// </summary>
	public void ManualLink()
	{
		LastUserIntent = UserIntent.Link;

		Link( true, true );
	}

	/// <summary>
	/// Order: linked returns; not authenticated starts authentication, which calls back here;
	/// authenticated with a token queues a link task; without a token it requests one only if
	/// permissions may be asked, otherwise it does nothing.
	/// </summary>
	public void Link( bool forceRelink = false, bool canRequestPermissions = false )
	{
		if( forceRelink )
		{
			IsLinked = false;
		}

		if( IsLinked ) { return; }

		m_canRequestPermissions = canRequestPermissions;

		if( IsAuthenticated )
		{
			if( !String.IsNullOrEmpty( VerifyIdentityToken ) )
			{
				// Only one link task per account is queued at a time; a repeat call while one is
				// pending just logs.
				if( OnlineManager.Instance.FindTask<OnlineTask_LinkAccount>( (t) => t.Account == this ) == null )
				{
					m_lastResult = OnlineClient.Result.InProgress;
					m_lastAuthFailReason = string.Empty;

					OnlineManager.Instance.AddTask( new OnlineTask_LinkAccount( this ), OnLinkAccountTaskFinished );
				} 
				else
				{
					LocalLog( "Link (already processing)" );
				}
			}
			else if( canRequestPermissions )
			{
				RequestIdentityToken();
			}
		}
		else
		{
			Authenticate();
		}
	}

	/// <summary>
	/// The saved Unlink intent stops OnLoggedIn and HandleAuthenticateSucceeded from relinking; the
	/// provider is signed out only if authenticated.
	/// </summary>
	public void ManualUnlink()
	{
		LastUserIntent = UserIntent.Unlink;
		IsLinked = false;
		m_lastResult = OnlineClient.Result.InProgress; 
		m_lastAuthFailReason = string.Empty;

		Deauthenticate();
	}

	public void ShowAccountHome()
	{
		DoShowAccountHome();
	}

	public void ShowWebPage()
	{
		DoShowWebPage();
	}

	public void ShowAchievements()
	{
		DoShowAchievements();
	}

	public void ShowLeaderboards()
	{
		DoShowLeaderboards();
	}

	public void ShowQuests()
	{
		DoShowQuests();
	}

	public bool CanShowLeaderboard( String missionId )
	{
		return ( ListUtils.Find<OnlineAccountLeaderboard>( leaderboards, l => l.missionId == missionId ) != null );
	}

	public void ShowLeaderboard( String missionId )
	{
		OnlineAccountLeaderboard l = ListUtils.Find<OnlineAccountLeaderboard>( leaderboards, leaderboard => leaderboard.missionId == missionId );
		if( l != null )
		{
			DoShowLeaderboard( l );
		}
	}

	/// <summary>
	/// Only an OK result that carries a player marks the account linked; the player is then merged
	/// into OnlineManager and an empty player name is filled from AccountName.
	/// </summary>
	void OnLinkAccountTaskFinished( OnlineTask task )
	{
		m_lastResult = task.LastResult;

		if( task.LastResult == OnlineClient.Result.OK ) 
		{
			OnlineTask_LinkAccount linkAccountTask = (OnlineTask_LinkAccount)task;
			if( linkAccountTask.ResultPlayer != null )
			{
				IsLinked = true;

				OnlineManager.Instance.UpdatePlayerAfterLinkingAccount( this, linkAccountTask.ResultPlayer );

				if( String.IsNullOrEmpty( OnlineManager.Instance.Player.name ) )
				{
					OnlineManager.Instance.PlayerName = AccountName;
				}
			}
			else
			{
				LocalLog( "OnLinkAccountTaskFinished (no player returned)" );
			}
		}
		else
		{
			LocalLog( "OnLinkAccountTaskFinished (error)" );
		}
	}

	void OnAchievementChanged( OnlineAchievement achievement, int value, int total )
	{
		DoSetAchievementProgress( achievement, value, total );
	}

	/// <summary>
	/// Unloading right after unlocking stops the achievement listening, so it cannot report again
	/// until loaded again.
	/// </summary>
	void OnAchievementUnlocked( OnlineAchievement achievement )
	{
		DoUnlockAchievement( achievement );
		achievement.Unload();
	}

	void OnMissionFinished( Mission mission )
	{
		OnlineAccountLeaderboard l = ListUtils.Find<OnlineAccountLeaderboard>( leaderboards, leaderboard => leaderboard.missionId == mission.MissionId );
		if( l != null )
		{
			DoSubmitHighScore( l, mission.Score );
		}
		else
		{
			LocalLog( "OnMissionFinished (no matching leaderboard found)" );
		}
	}

	void UpdateLeaderboard( OnlineAccountLeaderboard leaderboard )
	{
		SaveGameLeaderboard leaderboard2 = SaveGameManager.GetLeaderboard( leaderboard.missionId );
		if( leaderboard2.EntryCount > 0 )
		{
			ILeaderboardEntry entry2 = leaderboard2.GetEntry( 0 );
			DoSubmitHighScore( leaderboard, entry2.Score );
		} 
	}

	void OnStatisticIncremented( OnlineStatistic statistic, int amount )
	{
		DoIncrementStatistic( statistic, amount );
	}

	/// <summary>
	/// Sets the processing flag only when DoAuthenticate follows to clear it through a Handle*
	/// call.
	/// </summary>
	void Authenticate()
	{
		if( !IsAuthenticated )
		{
			m_isProcessing = true;

			DoAuthenticate();
		}
	}

	void Deauthenticate()
	{
		if( IsAuthenticated )
		{
			m_isProcessing = true;

			DoDeauthenticate();
		}
	}

	/// <summary>
	/// Relinks unless the user chose Unlink, loads every achievement and statistic clone, and
	/// submits the score of a stopped mission with a positive score.
	/// </summary>
	protected void HandleAuthenticateSucceeded()
	{
		m_isProcessing = false;
		m_isAuthenticated = true;

		LocalLog( "HandleAuthenticateSucceeded" );

		if( LastUserIntent != UserIntent.Unlink )
		{
			Link( true, m_canRequestPermissions );
		}

		m_achievementInstances.ForEach( (a) => { a.Load(); } );
		m_statisticInstances.ForEach( (s) => { s.Load(); } );

		Mission mission = Mission.Instance;
		if( mission && mission.IsStopped && mission.Score > 0 )
		{
			OnlineAccountLeaderboard l = ListUtils.Find<OnlineAccountLeaderboard>( leaderboards, leaderboard => leaderboard.missionId == mission.MissionId );
			if( l != null )
			{
				DoSubmitHighScore( l, mission.Score );
			}
		}
	}

	protected void HandleAuthenticateFailed( String reason )
	{
		m_isProcessing = false;
		m_isAuthenticated = false; 
		m_lastAuthFailReason = reason;

		LocalLog( "HandleAuthenticateFailed" );
	}

	/// <summary>
	/// Unloads every achievement and statistic clone, so none reacts until the next successful
	/// authentication.
	/// </summary>
	protected void HandleDeauthenticate()
	{
		m_isProcessing = false;
		m_isAuthenticated = false; 
		m_lastResult = OnlineClient.Result.InProgress;
		m_lastAuthFailReason = string.Empty;

		LocalLog( "HandleDeauthenticate" );

		m_achievementInstances.ForEach( (a) => { a.Unload(); } );
		m_statisticInstances.ForEach( (s) => { s.Unload(); } );
	}

	void RequestIdentityToken()
	{
		m_isProcessing = true;

		DoRequestIdentityToken();
	}

	/// <summary>
	/// Calls Link with forceRelink set and no permission request, so the token now present leads
	/// straight to queuing the link task.
	/// </summary>
	protected void HandleRequestIdentityTokenSucceeded()
	{
		m_isProcessing = false;

		LocalLog( "HandleRequestIdentityTokenSucceeded" );

		Link( true );
	}

	protected void HandleRequestIdentityTokenFailed( String reason )
	{
		m_isProcessing = false;
		m_lastAuthFailReason = reason;

		LocalLog( "HandleRequestIdentityTokenFailed" );
	}

	/// <summary>
	/// Derived overrides must call this first, because it sets the intent key and builds the clones
	/// the Handle* methods use.
	/// </summary>
	protected virtual void Awake()
	{
		s_instances.Add( this );

		m_lastUserIntentKey = "user_intent_" + name;

		foreach( OnlineAchievementWithId a in achievements )
		{
			OnlineAchievement achievement = TransformUtils.Instantiate<OnlineAchievement>( a.achievement, transform );
			achievement.name = a.achievement.name;
			achievement.Id = a.id;
			achievement.Account = this;
			achievement.Changed += OnAchievementChanged;
			achievement.Unlocked += OnAchievementUnlocked;
			m_achievementInstances.Add( achievement );
		}

		foreach( OnlineStatisticWithId s in statistics )
		{
			OnlineStatistic statistic = TransformUtils.Instantiate<OnlineStatistic>( s.statistic, transform );
			statistic.name = s.statistic.name;
			statistic.Id = s.id;
			statistic.Account = this;
			statistic.Incremented += OnStatisticIncremented;
			m_statisticInstances.Add( statistic );
		}

		m_lastResult = OnlineClient.Result.InProgress;
	}

	void Start()
	{
		OnlineManager.Instance.LoggedIn += OnLoggedIn;
		OnlineManager.Instance.LoggedOut += OnLoggedOut;

		Mission.Finished += OnMissionFinished;
	}

	void OnDestroy()
	{
		OnlineManager.Instance.LoggedIn -= OnLoggedIn;
		OnlineManager.Instance.LoggedOut -= OnLoggedOut;

		Mission.Finished -= OnMissionFinished;
	}

	/// <summary>
	/// Example: with ShouldAutoAuthenticate false and a stored intent of None, nothing happens.
	/// </summary>
	void OnLoggedIn()
	{
		UserIntent userIntent = LastUserIntent;
		if( userIntent == UserIntent.Link || 
			( ShouldAutoAuthenticate && userIntent != UserIntent.Unlink ) )
		{
			Link();
		}
	}

	/// <summary>
	/// Only clears the linked flag, raising Unlinked; the provider authentication is left as it is.
	/// </summary>
	void OnLoggedOut()
	{
		IsLinked = false;
	}

	public override string ToString()
	{
		return accountType;
	}
}

public class OnlineAccount_Facebook : OnlineAccount
{
}

public class OnlineAccount_GameCenter : OnlineAccount
{
}

public class OnlineAccount_GooglePlayGames : OnlineAccount
{
	public String iOSClientId;
}

public class OnlineAccount_GooglePlus : OnlineAccount
{
	public String iOSClientId;
}
