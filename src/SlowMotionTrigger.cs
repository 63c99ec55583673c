/*
 * Slows time while the player is inside a rectangle centred on this object. Inside the inner band
 * the scale is slowTimeAmount; from the inner edge to the outer edge it rises linearly to 1. Each
 * Update computes the limit and sends it to TimeScaleManager only when it changes, under a request
 * id unique to this instance. It plays a sound when slowing starts, and restores 1 when disabled.
 */
using UnityEngine;

public class SlowMotionTrigger : MonoBehaviour 
{
	public Sound beginSlowMotionSound;

	public float slowTimeAmount = 0.1f;
	public float innerHalfWidth = 1.0f;
	public float outerHalfWidth = 3.0f;
	public float halfHeight = 6.0f;

	private string m_timeScaleRequestId;
	private float m_previousTimeScale = 1.0f;

	protected virtual void Awake()
	{
		// The instance id makes the request key unique even when several triggers share a name.
		m_timeScaleRequestId = name + "_" + GetInstanceID();
	}
	
	protected virtual void OnEnable()
	{
		// Assumes no request is active at enable, so the first slow-down is seen as a change and
		// plays its sound.
		m_previousTimeScale = 1.0f;	
	}

	protected virtual void OnDisable()
	{
		// Releases this trigger's request when it is disabled mid-slowdown, so time does not stay
		// slowed.
		if (m_previousTimeScale != 1.0f)
		{
			TimeScaleManager.SetTimeScale(m_timeScaleRequestId, 1.0f);
			m_previousTimeScale = 1.0f;
		}
	}
	
	protected virtual void Update()
	{
		float timeScaleLimit = 1.0f;

		if (Player.Instance)
		{
			Vector3 relativePosition = Player.Instance.transform.position - this.transform.position;

			if (relativePosition.y < halfHeight && relativePosition.y > -halfHeight &&
				relativePosition.x > -outerHalfWidth && relativePosition.x < outerHalfWidth)
			{
				if (relativePosition.x < -innerHalfWidth)
				{
					float distanceFromInner = -relativePosition.x - innerHalfWidth;
					// Linear blend across the band between the two widths. For example, with inner
					// 1, outer 3 and slowTimeAmount 0.1, a player at x = -2 gives fraction 0.5 and
					// a scale of 0.55.
					float fraction = distanceFromInner / (outerHalfWidth - innerHalfWidth);

					timeScaleLimit = Mathf.Lerp(this.slowTimeAmount, 1.0f, fraction);
				}
				else if (relativePosition.x > innerHalfWidth)
				{
					float distanceFromInner = relativePosition.x - innerHalfWidth;
					float fraction = distanceFromInner / (outerHalfWidth - innerHalfWidth);

					timeScaleLimit = Mathf.Lerp(this.slowTimeAmount, 1.0f, fraction);
				}
				else
				{
					timeScaleLimit = this.slowTimeAmount;
				}
			}
		}

		if (timeScaleLimit != m_previousTimeScale)
		{
			// The sound plays only on the transition out of normal speed, not on every change
			// within the band.
			if (m_previousTimeScale == 1.0f)
			{
				SoundManager.Instance.PlaySound(this.beginSlowMotionSound, SoundGroup.UI);
			}

			TimeScaleManager.SetTimeScale(m_timeScaleRequestId, timeScaleLimit);
			m_previousTimeScale = timeScaleLimit;
		}
	}

	/// <summary>
	/// Implement this OnDrawGizmosSelected if you want to draw gizmos only if the object is selected
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector2 innerTimeScaleSize = new Vector2(this.innerHalfWidth * 2.0f, this.halfHeight * 2.0f);
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(this.transform.position, innerTimeScaleSize);

		Vector2 outerTimeScaleSize = new Vector2(this.outerHalfWidth * 2.0f, this.halfHeight * 2.0f);
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(this.transform.position, outerTimeScaleSize);

		// During play, a black unit line with a yellow overlay shows the current scale as a
		// fraction of its length.
		if (m_previousTimeScale != 1.0f)
		{
			Vector3 start = transform.position + new Vector3(-0.5f, 1.0f);
			Vector3 end = new Vector3(1.0f, 0.0f);

			Gizmos.color = Color.black;
			Gizmos.DrawLine(start, start + (end * 1.0f));
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(start, start + (end * m_previousTimeScale));
		}
	}
}
