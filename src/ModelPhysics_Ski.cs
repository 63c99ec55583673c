/*
 * Animates a ski front. A ray along the contact node's forward axis measures suspension travel
 * within suspensionRange and moves the suspension node along suspensionAnimLocalDir. The normal of
 * the surface it hits, turned into model space, sets a target ski angle about skiAnimRotationAxis.
 * Both are applied as offsets from the transforms cached at Awake, and nothing moves before the
 * engine-start event. IsOnGround simply mirrors whether the ray hit.
 */
using UnityEngine;

public class ModelPhysics_Ski : ModelPhysics
{
    [Header("Suspension")]
    public string suspensionContactNode = "front_contact";
    public FloatRange suspensionRange = new FloatRange(-0.15f, 0.15f);
    public float suspensionFilter = 10.0f;
    public string suspensionAnimNode = "front_suspension";
    public Vector3 suspensionAnimLocalDir = Vector3.back;

    [Header("Ski")]
    public FloatRange skiRotationRange = new FloatRange(-20.0f, 30.0f);
    public float skiRotationFilter = 10.0f;
    public string skiAnimNode = "front_ski";
    public Vector3 skiAnimRotationAxis = Vector3.up;

    private Transform m_contactTransform;
    private Transform m_suspensionAnimTransform;
    private Vector3 m_suspensionAnimInitialLocalPos;
    private Transform m_skiAnimTransform;
    private Quaternion m_skiAnimInitialLocalRot;
    private float m_suspensionDistance;
    private float m_skiRotation;
    private bool m_isOnGround;

    public override bool IsOnGround
    {
        get { return m_isOnGround; }
    }

    protected override bool FindNodeTransforms()
    {
        m_contactTransform = ModelMesh.FindNode(suspensionContactNode, true);
        m_suspensionAnimTransform = ModelMesh.FindNode(suspensionAnimNode, true);
        m_skiAnimTransform = ModelMesh.FindNode(skiAnimNode, true);
        return m_contactTransform && m_suspensionAnimTransform && m_skiAnimTransform;
    }

    protected override void CacheInitialTransformStates()
    {
        m_suspensionAnimInitialLocalPos = m_suspensionAnimTransform.localPosition;
        m_skiAnimInitialLocalRot = m_skiAnimTransform.localRotation;
    }

    protected override void InitialiseVariables()
    {
        m_suspensionDistance = 0.0f;
        m_skiRotation = 0.0f;
    }

    protected override void UpdateTransforms(float deltaTime)
    {
        if (IsEngineStarted)
        {
            // Defaults used on a miss: full travel at range max, and a level ski angle of zero as
            // the target.
            float suspensionY = suspensionRange.max;
            float skiRotation = 0.0f;

            Vector2 normal = Vector2.up;
            if (GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref suspensionY, ref normal))
            {
                Vector3 modelNormal = GetModelDir(normal);
                skiRotation = GeometryUtils.RotationFromUp(modelNormal);
                m_isOnGround = true;
            }
            else
            {
                m_isOnGround = false;
            }

            // A growing distance is eased in while a shrinking one is taken at once. Example:
            // filter 10 at a 0.02 s step gives a lerp factor of 0.2, so easing from 0 toward 0.15
            // reaches 0.03 on the first step.
            if (suspensionY > m_suspensionDistance)
            {
                m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, suspensionY, suspensionFilter * deltaTime);
            }
            else
            {
                m_suspensionDistance = suspensionY;
            }

            // The angle is smoothed first and then clamped to skiRotationRange (-20..30 by
            // default).
            m_skiRotation = skiRotationRange.Clamp(Mathf.Lerp(m_skiRotation, skiRotation, skiRotationFilter * deltaTime));

            m_suspensionAnimTransform.localPosition = m_suspensionAnimInitialLocalPos + (suspensionAnimLocalDir * m_suspensionDistance);
            // The extra rotation is multiplied after the initial one, so it turns about the node's
            // own local axis.
            m_skiAnimTransform.localRotation = m_skiAnimInitialLocalRot * Quaternion.AngleAxis(m_skiRotation, skiAnimRotationAxis);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (ModelIsValid)
        {
            // Forward contact vector
            Gizmos.color = Color.white;
            // Draws the probed span from range min to max off the contact point, along the
            // suspension node's forward axis.
            Gizmos.DrawLine(m_contactTransform.position + (m_suspensionAnimTransform.forward * suspensionRange.min), m_contactTransform.position + (m_suspensionAnimTransform.forward * suspensionRange.max));
        }
    }
}
