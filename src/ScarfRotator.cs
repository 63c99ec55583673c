/*
 * Tracks a 2D heading that points away from the object's travel and stores it in m_targetRotation;
 * the transform itself is not rotated here.
 */
using UnityEngine;

public class ScarfRotator : MonoBehaviour
{
    private Vector2 m_lastPosition;

    public float movementThreshold = 2.0f;

    public Quaternion m_targetRotation;

    void OnEnable()
    {
        m_lastPosition = transform.position;
        m_targetRotation = Quaternion.identity;
    }

    void LateUpdate()
    {
        Vector2 position = transform.position;
        Vector2 positionDelta = position - m_lastPosition;
        float distance = positionDelta.magnitude;

        // m_lastPosition only moves once the threshold is reached, so small steps add up until
        // their total distance reaches movementThreshold.
        if (distance >= movementThreshold)
        {
            Vector2 movementDir = positionDelta / -distance;
            m_targetRotation = GeometryUtils.QuaternionFromRight(movementDir);
            m_lastPosition = position;
        }
    }
}
