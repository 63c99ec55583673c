/*
 * Each time this is enabled it deactivates every listed object and reactivates them after delay
 * seconds of scaled time through Invoke. Disabling cancels a pending reactivation.
 */
using UnityEngine;

//! Automatically disables and enables the given game object after the supplied delay.
public class DelayedEnable : MonoBehaviour
{
	public GameObject[] objects;
	public float delay = 1.0f;
	
	public void EnableObjects()
	{
		for(int i = 0; i < objects.Length; ++i)
		{
			objects[i].SetActive(true);
		}
	}
	
	private void OnEnable()
	{
		Invoke("EnableObjects", delay);
		
		for(int i = 0; i < objects.Length; ++i)
		{
			objects[i].SetActive(false);
		}
	}

	private void OnDisable()
	{
		CancelInvoke();
	}
}
