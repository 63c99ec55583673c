using UnityEngine;

/// <summary>
/// A lazily created shared holder for animator callbacks; state handlers invoke these fields and
/// other code assigns them.
/// </summary>
public class StateMachineEventHandleManager 
{
	public System.Action<Animator> 			actionStateExit;
	public System.Action<Animator> 			actionStateEnter;
	public System.Action<Animator> 			actionStateUpdate;


	// Singleton instance.
	private static StateMachineEventHandleManager _Instance;
	/// <summary>
	/// The instance is created on first read, so no setup call is needed.
	/// </summary>
	public static StateMachineEventHandleManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new StateMachineEventHandleManager();
			}
			
			return _Instance;
		}
	}
}
