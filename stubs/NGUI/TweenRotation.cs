/*
 * Stand-in for NGUI's TweenRotation (the UI library is not in the repository): tweens the local
 * rotation between two sets of Euler angles.
 */
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor));
	}
}
