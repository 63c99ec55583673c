/*
 * On each enable, sets the local rotation to a random Euler rotation from rotationRange applied on
 * top of the rotation captured in Awake, so repeated enables never accumulate.
 */
using UnityEngine;

public class RandomEulerRotation : MonoBehaviour
{
    public Vector3Range rotationRange = new Vector3Range(0f, -180f, 0f, 0f, 180f, 0f);

    private Quaternion m_initialRotation;

    private void Awake()
    {
        m_initialRotation = transform.localRotation;
    }

    private void OnEnable()
    {
        transform.localRotation = Quaternion.Euler(rotationRange.GetRandomValue()) * m_initialRotation;
    }
}
