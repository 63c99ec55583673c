/*
 * Each enable scales the Awake-time local scale uniformly by a factor drawn from scale, so scaling
 * never compounds.
 */
using UnityEngine;

public class RandomScale : MonoBehaviour
{
    public FloatRange scale = new FloatRange(1.0f, 1.25f);

    private Vector3 m_initialScale;

    private void Awake()
    {
        m_initialScale = transform.localScale;
    }

    private void OnEnable()
    {
        transform.localScale = m_initialScale * scale.GetRandomValue();
    }
}
