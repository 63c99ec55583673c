/*
 * A kind of stunt that the StuntManager clones under itself at start. Each stunt listens to the
 * player's events while enabled and reports what it scores through Manager.AddScore; OnReset
 * clears what it has gathered when the combo is reset.
 */
using UnityEngine;

public abstract class Stunt : MonoBehaviour
{
	public StuntManager Manager;

	public virtual void OnReset()
	{
	}

	protected abstract void OnEnable();

	protected abstract void OnDisable();
}
