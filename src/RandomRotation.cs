/*
 * Each enable turns the object by a random angle in degrees between minRotation and maxRotation
 * about axis, relative to its Awake-time local rotation.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    public Vector3 axis = Vector3.up;
    public float minRotation;
    public float maxRotation = 360f;

    Quaternion m_initialRotation;

    void Awake()
    {
        m_initialRotation = transform.localRotation;
    }

    void OnEnable()
    {
        transform.localRotation = Quaternion.AngleAxis(Random.Range(minRotation, maxRotation), axis) * m_initialRotation;
    }
}
