/*
 * Returns its object to the pool duration seconds after every enable, unless it is disabled first.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
	public float 			duration = 1.0f;

	void OnDurationElapsed()
	{
		Pool.Despawn(gameObject);
	}
	
	void OnEnable()
	{
		Invoke("OnDurationElapsed", duration);
	}
	
	void OnDisable()
	{
		CancelInvoke("OnDurationElapsed");
	}
}
