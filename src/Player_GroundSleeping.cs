/*
 * A skier state that stops the actor and shows a sleeping effect once it is on the ground and
 * slower than sleepSpeed.
 */
using UnityEngine;

public class Player_GroundSleeping : Player_Skier
{
	private bool m_sleeping = false;
	public ParticleEmitter sleepingEffect;
	
	public float sleepSpeed = 1;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reset on every enable, so a re-enabled skier can fall asleep again.
        m_sleeping = false;
       sleepingEffect.gameObject.SetActive(false);
    }
	
	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();
		
		if (!m_sleeping && Actor.OnGround)
		{
			if (Actor.Velocity.magnitude < sleepSpeed)
			{
				sleepingEffect.ClearParticles();
				sleepingEffect.gameObject.SetActive(true);
                Actor.Velocity = Vector3.zero;
				
				// Latched true, so the stop and the effect restart happen only once per enable.
				m_sleeping = true;
			} 
		}
	}
}
