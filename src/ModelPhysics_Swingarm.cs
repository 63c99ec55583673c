/*
 * Animates a swingarm by turning suspension travel into a rotation. The same forward probe from
 * the contact node used by the other suspension decorations gives a smoothed travel. That travel
 * is converted to an angle using the pivot-to-contact length measured at Awake, and the angle is
 * applied about swingarmAnimRotationAxis on top of the arm's initial local rotation.
 */
using UnityEngine;

public class ModelPhysics_Swingarm : ModelPhysics
{
    [Header("Swingarm")]
    public string contactNode = "rear_contact";
    public FloatRange suspensionRange = new FloatRange(-0.25f, 0.25f);
    public float suspensionFilter = 10.0f;
    public string swingarmAnimNode = "rear_swingarm";
    public Vector3 swingarmAnimRotationAxis = Vector3.back;

    private Transform m_contactTransform;
    private Transform m_swingarmAnimTransform;
    private Quaternion m_swingarmAnimInitialLocalRot;
    private float m_swingarmAnimLength;
    private float m_suspensionDistance;
    private bool m_isOnGround;

    public override bool IsOnGround
    {
        get { return m_isOnGround; }
    }

    protected override bool FindNodeTransforms()
    {
        m_contactTransform = ModelMesh.FindNode(contactNode, true);
        m_swingarmAnimTransform = ModelMesh.FindNode(swingarmAnimNode, true);
        return (m_contactTransform && m_swingarmAnimTransform);
    }

    protected override void CacheInitialTransformStates()
    {
        m_swingarmAnimInitialLocalRot = m_swingarmAnimTransform.localRotation;
        // World-space distance between arm pivot and contact at Awake, used as the adjacent side
        // in the angle calculation.
        m_swingarmAnimLength = Vector3.Distance(m_contactTransform.position, m_swingarmAnimTransform.position);
    }

    protected override void InitialiseVariables()
    {
        m_suspensionDistance = 0.0f;
        // Reports grounded until the first probe after engine start says otherwise.
        m_isOnGround = true;
    }

    protected override void UpdateTransforms(float deltaTime)
    {
        if (IsEngineStarted)
        {
            float distance = suspensionRange.max;

            Vector2 normal = Vector2.up;
            m_isOnGround = GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref distance, ref normal);

            if (distance > m_suspensionDistance)
            {
                // Growing travel is eased and shrinking travel is applied at once, as in the
                // suspension decorations.
                m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, distance, suspensionFilter * deltaTime);
            }
            else
            {
                m_suspensionDistance = distance;
            }

            // Example: travel 0.25 with an arm length of 1 gives atan(0.25) ≈ 14°; negative travel
            // turns the arm the other way.
            float swingarmRotation = Mathf.Atan2(m_suspensionDistance, m_swingarmAnimLength) * Mathf.Rad2Deg;
            m_swingarmAnimTransform.localRotation = m_swingarmAnimInitialLocalRot * Quaternion.AngleAxis(swingarmRotation, swingarmAnimRotationAxis);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (ModelIsValid)
        {
            // Forward contact vector
            Gizmos.color = Color.white;
            // The white line shows the probe span along the contact node's forward axis.
            Gizmos.DrawLine(m_contactTransform.position + (m_contactTransform.forward * suspensionRange.min), m_contactTransform.position + (m_contactTransform.forward * suspensionRange.max));

            // Rear to swingarm origin vector
            Gizmos.color = Color.cyan;
            // The cyan line is the arm length measured at Awake.
            Gizmos.DrawLine(m_swingarmAnimTransform.position, m_contactTransform.position);
        }
    }
}
