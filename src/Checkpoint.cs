/*
 * Awards a one-off 2500-point checkpoint score on the first fixed step where the player's x
 * reaches this object's x; re-enabling the object resets it.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	bool m_passed;
    
    public int timeIncrement = 10;
    
    void OnEnable()
    {
    	m_passed = false;
    }
    
	void FixedUpdate()
	{
		if (!m_passed && Player.Instance) {
			if (Player.Instance.transform.position.x >= transform.position.x) {
				m_passed = true;
                
                // Add score to signify checkpoint passing
        		Singleton<StuntManager>.Instance.AddScore(2500, "Checkpoint!", 1, false);		
			}
		}
	}
}
