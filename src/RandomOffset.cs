/*
 * On each enable, places the object at its Awake-time local position plus a random offset, so
 * offsets never accumulate.
 */
using UnityEngine;

public class RandomOffset : MonoBehaviour
{
    public Vector3Range offsetRange;

    private Vector3 m_initialPosition;

    void Awake()
    {
        m_initialPosition = transform.localPosition;
    }

    void OnEnable()
    {
        transform.localPosition = m_initialPosition + offsetRange.GetRandomValue();
    }
}
