/*
 * An effect trigger that, when triggered, spins the object around its local Y axis. The spin rate
 * is mapped from the player's horizontal speed into rotationSpeedRange, and its sign follows the
 * player's direction of travel. LateUpdate applies the spin every frame while IsTriggered is true.
 */
using UnityEngine;

public class SpinEffectTrigger : EffectTrigger 
{
	public FloatRange rotationSpeedRange = new FloatRange(90.0f, 1080.0f);
	public FloatRange playerTriggerSpeedRange = new FloatRange(10.0f, 50.0f);

	private Vector3 m_rotationVelocity = new Vector3();

	//--------------------------------------------------------------//
	//								Methods							//
	//--------------------------------------------------------------//
	protected override void OnTriggered()
	{
		base.OnTriggered();
		
		if (Player.Instance)
		{
			float rotationSpeed = 0.0f;
		
			// Only the x component is used; the magnitude drives the spin rate and the sign
			// chooses the spin direction.
			float playerSpeed = Player.Instance.Actor.Velocity.x;

			if(playerSpeed > 0.0f)
			{
				rotationSpeed = rotationSpeedRange.GetValue(playerTriggerSpeedRange.GetNormalisedValue(playerSpeed));
			}
			else
			{
				rotationSpeed = -(rotationSpeedRange.GetValue(playerTriggerSpeedRange.GetNormalisedValue(-playerSpeed)));
			}

			m_rotationVelocity = new Vector3(0.0f, rotationSpeed);
		}
	}
	
	private void LateUpdate()
	{
		if (IsTriggered)
		{
			// Euler angles grow by m_rotationVelocity degrees per second, scaled by frame time.
			transform.localEulerAngles += m_rotationVelocity * Time.deltaTime;
		}
	}
}
