/*
 * Drives a scarf pivot's rotation from the model's movement: model events mark it attached and
 * switch a freeze bool, the camera's look-at event can snap the yaw, and LateUpdate eases yaw
 * toward the look-at angle and roll toward the direction opposite to travel. The Euler rotation is
 * always multiplied by rotationOffset before it is written to the pivot. Nothing animates until
 * the attached event arrives, and re-enabling reapplies the attached pose.
 */
using UnityEngine;

public class ScarfAnimation : MonoBehaviour
{
	public Transform pivot;

	private ModelMesh m_modelMesh;
	/// <summary>
	/// Set once by the attached event and never cleared here, so later attached events are ignored
	/// and OnEnable can restore the starting pose.
	/// </summary>
	private bool m_isAttached;
	private Vector2 m_lastPosition;
	private Vector3 m_filteredRotation;
	private float m_targetAngle;
	private bool m_needFixRotation;
	private bool m_targetRotationCaculated;

	public string freezeModelEvent = "freeze";
	public string thawModelEvent = "thaw";
	public string attachedModelEvent = "attached";

	public FloatRange animationSpeedRange = new FloatRange(0.1f, 2.0f);
	public FloatRange movementSpeedRange = new FloatRange(0, 50);
	public float secondaryRotationSpeedThreshold = 5.0f;

	public float secondaryRotationFilter = 5.0f;
	public float lookAtYaw = 45f;
	public float lookAtYawFilter = 15.0f;

	public Vector3 rotationOffset = Vector3.zero;

	public void SetNeedFixRotation()
	{
		m_needFixRotation = true;
	}

	void OnModelEvent(ModelMesh.ModelEvent ev)
	{
		if (ev.name == attachedModelEvent)
		{
			if (!m_isAttached)
			{
				m_isAttached = true;
				OnAttached();
			}
		}
		else if (ev.name == freezeModelEvent)
		{
			// Stop the scarf from swaying when frozen.
			m_modelMesh.SetBool(freezeModelEvent, true);
		}
		else if (ev.name == thawModelEvent)
		{
			m_modelMesh.SetBool(freezeModelEvent, false);
		}
	}
	
	void OnAttached()
	{
		m_lastPosition = pivot.position;
		// 180 degrees matches a scarf trailing behind a model moving toward +x; the LateUpdate
		// angle example shows the same value.
		m_targetAngle = 180;
		m_filteredRotation = new Vector3(0.0f, 0.0f, m_targetAngle);
		pivot.rotation = Quaternion.Euler(m_filteredRotation) * Quaternion.Euler(rotationOffset);
	}
	
	void OnModelLookAtUpdated(Vector3 pos, bool snap)
	{
		if (snap)
		{
     		m_filteredRotation.y = lookAtYaw;
			pivot.rotation = Quaternion.Euler(m_filteredRotation) * Quaternion.Euler(rotationOffset);
		}
	}

	void Awake()
	{
		m_modelMesh = GetComponent<ModelMesh>();
	}
	
	void OnEnable()
	{
		if (m_isAttached)
		{
			OnAttached();                
		}
		
		MainCamera.ModelLookAtUpdated += OnModelLookAtUpdated;
	}

	void OnDisable()
	{
		MainCamera.ModelLookAtUpdated -= OnModelLookAtUpdated;
	}

	void LateUpdate()
	{
		if (m_isAttached)
		{
			// Update look at yaw.
			float targetYaw = MainCamera.Instance.EnableModelLookAt ? lookAtYaw : 0f;
			// Unscaled time keeps the yaw easing while the game is paused; with a filter of 15 at
			// 1/60 s the factor is 0.25, so a quarter of the gap closes each frame.
			m_filteredRotation.y = Mathf.Lerp(m_filteredRotation.y, targetYaw, lookAtYawFilter * Time.unscaledDeltaTime);

			// Update secondary rotation.
			if (Time.deltaTime > float.Epsilon)
			{
				Vector2 position = pivot.position;
				Vector2 positionDelta = position - m_lastPosition;
				float distance = positionDelta.magnitude;
				float movementSpeed = distance / Time.deltaTime;

				float normalisedMovementSpeed = movementSpeedRange.GetNormalisedValue(movementSpeed);
				m_modelMesh.SetFloat("speed", animationSpeedRange.GetValue(normalisedMovementSpeed));

				if (movementSpeed >= secondaryRotationSpeedThreshold)
				{
					// Dividing by the negative distance gives the unit vector opposite to travel:
					// a move of (3, 0) gives (-1, 0) and an angle of 180.
					Vector2 movementDir = positionDelta/-distance;
					m_targetAngle = Mathf.Atan2(movementDir.y, movementDir.x) * Mathf.Rad2Deg;
				}
				else if (m_needFixRotation == true && m_targetRotationCaculated == false && distance > float.Epsilon)
				{
					Vector2 movementDir = positionDelta/-distance;
					m_targetAngle = Mathf.Atan2(movementDir.y, movementDir.x) * Mathf.Rad2Deg;
					m_targetRotationCaculated = true;
				}
			
				// Update last pos.
				m_lastPosition = position;
			}
			else
			{
				m_targetAngle = m_filteredRotation.z;
			}
			
			// Filter the rotation.
			m_filteredRotation.z = Mathf.LerpAngle(m_filteredRotation.z, m_targetAngle, secondaryRotationFilter * Time.deltaTime);
			
			pivot.rotation = Quaternion.Euler(m_filteredRotation) * Quaternion.Euler(rotationOffset);
		}
	}
}
