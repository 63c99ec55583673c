using UnityEngine;

/// <summary>
/// An animator state behaviour that passes only state exits to the shared manager's actionStateExit
/// callback; enter and update just call the base.
/// </summary>
public class StateMachineEventHandler : StateMachineBehaviour
{

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);
	
		// The callback is null until something assigns it, and exits are dropped until then.
		if(StateMachineEventHandleManager.Instance.actionStateExit != null)
		{
			StateMachineEventHandleManager.Instance.actionStateExit(animator);	
		}
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate(animator,stateInfo,layerIndex);
	}
}
