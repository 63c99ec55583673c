/*
 * Sits beside a model's Animator and turns the animation events of its clips into C# events:
 * footsteps (for the surface's footstep sounds) and switching the model's look-at on and off.
 */
using UnityEngine;
using System;

public class AnimatorEventHandler : MonoBehaviour
{
	public event Action<FootstepType> Footstepped;
	public event Action<bool> ModelLookChanged;

	// Animation events

	void Footstep(FootstepType footstepType)
	{
		if (Footstepped != null)
		{
			Footstepped(footstepType);
		}
	}

	void EnableModelLook()
	{
		if (ModelLookChanged != null)
		{
			ModelLookChanged(true);
		}
	}

	void DisableModelLook()
	{
		if (ModelLookChanged != null)
		{
			ModelLookChanged(false);
		}
	}
}
