/*
 * Adds follow-through wobble: each LateUpdate measures the object's local 2D acceleration, pushes
 * its local position the opposite way, clamps the offset to range and eases it back toward the
 * rest position taken in Awake. Freeze stops updates until the next enable.
 */
using UnityEngine;

public class SecondaryPositionMotion : MonoBehaviour
{
    private Vector3 m_initialLocalPosition;
    private Vector2 m_lastPosition;
    private Vector2 m_lastLocalVelocity;
    private bool m_frozen;
    private bool m_firstUpdate;

    public Vector2 accelerationInfluence = Vector2.one;
    public Vector2 filter = new Vector2(5.0f, 5.0f);
    public Vector2Range range = new Vector2Range(-1, -1, 1, 1);

    public void Freeze()
    {
        m_frozen = true;
    }

    void Awake()
    {
        m_initialLocalPosition = transform.localPosition;
    }

    void OnEnable()
    {
        m_frozen = false;
    }

    void LateUpdate()
    {
        if (m_frozen)
            return;

        if (Time.deltaTime <= Mathf.Epsilon)
            return;

        // On the first update the object returns to its rest pose and the last position is seeded,
        // so the first frame measures no jump.
        if (!m_firstUpdate)
        {
            transform.localPosition = m_initialLocalPosition;
            m_lastPosition = transform.position;
            m_lastLocalVelocity = Vector2.zero;
            m_firstUpdate = true;
        }

        Vector2 position = transform.position;
        Vector2 positionDelta = position - m_lastPosition;
        Vector2 localPositionDelta = transform.InverseTransformDirection(positionDelta);
        Vector2 localVelocity = localPositionDelta / Time.deltaTime;

        Vector2 localVelocityDelta = localVelocity - m_lastLocalVelocity;
        Vector2 localAcceleration = localVelocityDelta / Time.deltaTime;

        Vector3 localPosition = transform.localPosition;
        // Acceleration times deltaTime squared equals the velocity change times deltaTime, so the
        // push is how far that change would carry the object in one frame.
        localPosition.x -= localAcceleration.x * accelerationInfluence.x * Time.deltaTime * Time.deltaTime;
        localPosition.y -= localAcceleration.y * accelerationInfluence.y * Time.deltaTime * Time.deltaTime;
        localPositionDelta = range.Clamp(localPosition - m_initialLocalPosition);

        // Lerp toward zero keeps 1 - filter * dt of the offset: with a filter of 5 at 0.02 s, 90
        // percent remains.
        localPosition.x = m_initialLocalPosition.x + Mathf.Lerp(localPositionDelta.x, 0.0f, filter.x * Time.deltaTime);
        localPosition.y = m_initialLocalPosition.y + Mathf.Lerp(localPositionDelta.y, 0.0f, filter.y * Time.deltaTime);
        transform.localPosition = localPosition;

        m_lastPosition = transform.position;
        m_lastLocalVelocity = localVelocity;
    }
}
