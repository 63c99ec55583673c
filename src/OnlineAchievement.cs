/*
 * Base for achievements that watch game state while loaded and report progress or unlocking
 * through delegates that OnlineAccount.Awake subscribes. A flag makes each Load or Unload call run
 * its hook only on a real change.
 */
using System;
using UnityEngine;

public abstract class OnlineAchievement : MonoBehaviour
{
	private bool m_isLoaded;

	public String Id { get; set; }
	public OnlineAccount Account { get; set; }

	#region Events
	public System.Action<OnlineAchievement,int,int> Changed;
	public System.Action<OnlineAchievement> Unlocked;
	#endregion

	public void Load()
	{
		if( !m_isLoaded )
		{
			m_isLoaded = true;
			DoLoad();
		}	
	}

	public abstract void DoLoad();

	public void Unload()
	{
		if( m_isLoaded )
		{
			m_isLoaded = false;
			DoUnload();
		}	
	}

	public abstract void DoUnload();

	protected void HandleChanged( int value, int total )
	{
		Changed( this, value, total );
	}

	protected void HandleUnlocked()
	{
		Unlocked( this );
	}
}
