/*
 * A hazard with a radius that the editor draws as a red wire sphere around it.
 */
using UnityEngine;

public class Hazard_Circle : Hazard
{
    public float radius = 1f;

    private void FixedUpdate()
    {
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(base.transform.position, radius);
    }
}
