/*
 * Animates a suspension node from a single ground probe. Each fixed step after engine start, a ray
 * along the contact node's forward axis measures travel within suspensionRange. The node is then
 * moved from its cached initial local position along suspensionAnimLocalDir by a smoothed version
 * of that travel.
 */
using UnityEngine;

public class ModelPhysics_Suspension : ModelPhysics
{
    [Header("Suspension")]
    public string suspensionContactNode = "front_contact";
    public FloatRange suspensionRange = new FloatRange(-0.15f, 0.15f);
    public float suspensionFilter = 10.0f;
    public string suspensionAnimNode = "front_suspension";
    public Vector3 suspensionAnimLocalDir = Vector3.back;

    private Transform m_contactTransform;
    private Transform m_suspensionAnimTransform;
    private Vector3 m_suspensionAnimInitialLocalPos;
    private float m_suspensionDistance;
    private bool m_isOnGround;

    public override bool IsOnGround
    {
        get { return m_isOnGround; }
    }

    protected override bool FindNodeTransforms()
    {
        m_contactTransform = ModelMesh.FindNode(suspensionContactNode, true);
        m_suspensionAnimTransform = ModelMesh.FindNode(suspensionAnimNode, true);
        return m_contactTransform && m_suspensionAnimTransform;
    }

    protected override void CacheInitialTransformStates()
    {
        m_suspensionAnimInitialLocalPos = m_suspensionAnimTransform.localPosition;
    }

    protected override void InitialiseVariables()
    {
        m_suspensionDistance = 0.0f;
    }

    protected override void UpdateTransforms(float deltaTime)
    {
        if (IsEngineStarted)
        {
            // Stays at full travel when the ray misses.
            float distance = suspensionRange.max;

            Vector2 normal = Vector2.up;
            // The grounded flag is just the hit result; on a miss, distance and normal keep their
            // defaults.
            m_isOnGround = GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref distance, ref normal);

            // Extension is eased over time while compression is applied immediately.
            if (distance > m_suspensionDistance)
            {
                m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, distance, suspensionFilter * deltaTime);
            }
            else
            {
                m_suspensionDistance = distance;
            }

            // A negative travel moves the node opposite to suspensionAnimLocalDir.
            m_suspensionAnimTransform.localPosition = m_suspensionAnimInitialLocalPos + (suspensionAnimLocalDir * m_suspensionDistance);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (ModelIsValid)
        {
            // Forward contact vector
            Gizmos.color = Color.white;
            // Draws the probed span from range min to max, along the suspension node's forward
            // axis.
            Gizmos.DrawLine(m_contactTransform.position + (m_suspensionAnimTransform.forward * suspensionRange.min), m_contactTransform.position + (m_suspensionAnimTransform.forward * suspensionRange.max));
        }
    }
}
