/*
 * Base behaviour with an empty virtual FixedUpdate that the creature steering subclasses override.
 */
using UnityEngine;

public class AI : MonoBehaviour
{
    protected virtual void FixedUpdate()
    {
    }
}
