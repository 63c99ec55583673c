/*
 * Hides the listed objects on enable and shows them once delay seconds of unscaled time have
 * passed, checked every Update so it still fires while the time scale is zero. OnEnable resets the
 * start time and the flag, so re-enabling restarts the wait, and the flag stops repeated
 * activation.
 */
using UnityEngine;

//! Automatically disables and enables the given game object after the supplied delay.
//! This class uses real time for delays(Time.unscaledTime).
public class DelayedEnableRealTime : MonoBehaviour
{
	public GameObject[] objects;
	public float delay = 1.0f;
	private float m_enabledTime;
	private bool m_hasEnabled;
	
	public void EnableObjects()
	{
		for(int i = 0; i < objects.Length; ++i)
		{
			objects[i].SetActive(true);
		}
	}
	
	private void OnEnable()
	{
		m_enabledTime = Time.unscaledTime;
		m_hasEnabled = false;
		
		for(int i = 0; i < objects.Length; ++i)
		{
			objects[i].SetActive(false);
		}
	}

	private void Update()
	{
		// Time isn't frozen therefore we can show the result.
		if(!m_hasEnabled && Time.unscaledTime >= m_enabledTime + delay) {
			EnableObjects();
			m_hasEnabled = true;
		}
	}
}
