/*
 * Bootstraps the game. Awake spawns each manager prefab that is not already present, and Update
 * moves from Initialising to Title once Location.Instance exists, loading ranks on the way. Start
 * waits a few frames and then logs in with the device's unique identifier. The login callback
 * submits high scores, keeps the user id and reconciles the account nickname with OnlineManager's
 * PlayerName.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class GameManager : MonoBehaviour 
{
	public enum State
	{
		Initialising,
		Title
	}

	public static GameManager Instance = null;

	public static bool HasApplicationQuit { get; private set; }

	public bool Initialising { get { return m_state == State.Initialising; } }

	public PlatformManager			platformManagerPrefab	= null;
	public GameObject[]				managerPrefabs			= null;
	public Action<GameManager.State> OnStateChanged 		= null; 
	public Action SubmitHighScores = null;

	public static string androidKTUid; // Stores the logged-in user's id
	
	State m_state = State.Initialising;

	/// <summary>
	/// Storage is wiped first so the managers reinitialised below rebuild from empty saves and
	/// prefs.
	/// </summary>
	public void NukeSaveGame()
	{
		SaveGameManager.DeleteAll();
		PlayerPrefs.DeleteAll();

        ItemManager.Instance.EquipDefaults();
        Singleton<MissionManager>.Instance.InitMissionData();
        Singleton<TutorialManager>.Instance.ResetViewedPageSets();
        CommentManager.Instance.SyncComments();

        Singleton<RankManager>.Instance.Load();
        Singleton<LeaderboardManager>.Instance.ClearCachedData();
	}
	
	private void Initialise()
	{
		Singleton<RankManager>.Instance.Load();
		
		SetState(State.Title);
	}
	
	private void SetState(State state)
	{
		// Repeating the current state returns early, so OnStateChanged fires only on a real
		// change, and before the per-state switch.
		if(state == m_state){ return; }

		m_state = state;
		
		if(OnStateChanged != null)
		{
			OnStateChanged(state);
		}

		switch(m_state)
		{
		case State.Initialising:
			
			break;

		case State.Title:
			
			break;
		}
		
		
	}

	private void Awake()
	{
        Instance = this;

        foreach (GameObject go in managerPrefabs)
        {
            // Skips a prefab when an active object with its name exists; renaming the clone below
            // drops the "(Clone)" suffix so this check can match it.
            if (GameObject.Find(go.name))
            {
                continue;
            }
            GameObject newManager = Instantiate(go) as GameObject;
            newManager.transform.parent = transform.parent;
            newManager.name = go.name;
        }
        // The platform manager is spawned without that name check.
        if (platformManagerPrefab)
        {
            (Instantiate(platformManagerPrefab) as PlatformManager).transform.parent = transform.parent;
        }

        RandomUtils.InitialSeed = UnityEngine.Random.seed;
	}
	
	private void OnEnable()
	{
		TimeScaleManager.Reset();
		AudioListener.volume = 1.0f;

		// On the first enable m_state is already Initialising, so no listener is called.
		SetState(State.Initialising);
	}
	
	private void OnDisable()
	{
	}

	private void Start()
	{
		// WaitForLoginKT(5) yields at five frame ends, then calls LoginTK.
		StartCoroutine(WaitForLoginKT(5));

		UmengOnlineConfig.debugPrint();
	}

	IEnumerator WaitForLoginKT(int frames)
	{
		int i = 0;
		while( i < frames)
		{
			yield return new WaitForEndOfFrame();
			i++;
		}
		LoginTK ();
	}

	public void LoginTK()
	{
		KTAccountManager.LoginWithGameUser(SystemInfo.deviceUniqueIdentifier, OnAccountManager);
		
	}
	
	string[] defaultNames = new string[]{"小摔哥","小摔妹"};
	/// <summary>
	/// Nothing happens on error. If the names differ, an empty local name or one of defaultNames
	/// takes the account's nickname, and any other local name is sent to the account instead.
	/// </summary>
	public void OnAccountManager(KTUser user,KTError error){
		 
		if(error == null){
			if(SubmitHighScores != null){
				SubmitHighScores();
			}
			androidKTUid = user.userId;
			
			if(user.needPresentNickname)
			{
				SetNickName();
			}
			else if(user.nickname != OnlineManager.Instance.PlayerName){
				 
				if(string.IsNullOrEmpty(OnlineManager.Instance.PlayerName)){
					OnlineManager.Instance.PlayerName = user.nickname; 
				}
				else
				{
					bool isDefault = false;
					for (int i=0; i<defaultNames.Length; i++) {
						if( OnlineManager.Instance.PlayerName.Equals(defaultNames[i]))
						{
							isDefault = true;
							break;
						}
					}
					
					if( isDefault)
					{
						OnlineManager.Instance.PlayerName = user.nickname; 
					}				
					else{
						KTAccountManager.SetNickname(OnlineManager.Instance.PlayerName,onAccountManager);
					}
				}
			}
		}
	}

	public void SetNickName(string newPlayerName = null)
		
	{
		if (newPlayerName != null)
		{
			OnlineManager.Instance.PlayerName = newPlayerName;
		}
		// An empty name gets a random defaultNames entry, seeded from a new Guid's hash, which is
		// both sent and stored.
		if(string.IsNullOrEmpty(OnlineManager.Instance.PlayerName)){
			string n = string.Empty;
			
			System.Random r2 = new System.Random(System.Guid.NewGuid().GetHashCode());
			int i = r2.Next(0, defaultNames.Length);
			n = defaultNames[i];
			KTAccountManager.SetNickname(n, onAccountManager);
			OnlineManager.Instance.PlayerName = n;
			
		}
		else{
			KTAccountManager.SetNickname(OnlineManager.Instance.PlayerName ,onAccountManager);
		}
	}

	/// <summary>
	/// Nickname update callback; the result is ignored.
	/// </summary>
	public void onAccountManager(KTUser user,KTError error){
	}

	private void Update()
	{
		switch(m_state)
		{
		case State.Initialising:
			
			// Stays in Initialising, polling each frame, until Location.Instance is set.
			if(Location.Instance != null)
			{
				Initialise();
			}
			
			break;

		case State.Title:
			
			break;
		}
	}
	
	private void OnApplicationQuit()
	{
		HasApplicationQuit = true;
	}
}
