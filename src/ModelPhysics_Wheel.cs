/*
 * Spins a wheel node to match how far its ground contact point travels. Each fixed step after
 * engine start, it casts down from the wheel along -transform.up for radius plus padding. When two
 * steps in a row hit, the contact point's movement is projected onto the surface tangent and
 * divided by radius to give angular speed in radians per second. Otherwise that speed decays
 * toward zero. Update integrates the speed every frame and applies it about rotationAxis.
 */
using UnityEngine;

public class ModelPhysics_Wheel : ModelPhysics
{
    [Header("Wheel")]
    public string node = "front_wheel";
    public float radius = 0.5f;
    public Vector3 rotationAxis = Vector3.up;
    public float deceleration = 90.0f;
    public float raycastPadding = 0.25f;

    private Transform m_transform;
    private Quaternion m_initialLocalRot;
    private bool m_isOnGround;
    private Vector3 m_lastGroundPos;
    private float m_rotation;
    private float m_rotationSpeed;

    public override bool IsOnGround
    {
        get { return m_isOnGround; }
    }

    protected override bool FindNodeTransforms()
    {
        m_transform = ModelMesh.FindNode(node, true);
        return m_transform;
    }

    protected override void CacheInitialTransformStates()
    {
        m_initialLocalRot = m_transform.localRotation;
    }

    protected override void InitialiseVariables()
    {
        m_isOnGround = false;
        m_rotation = 0.0f;
        m_rotationSpeed = 0.0f;
    }

    protected override void UpdateTransforms(float deltaTime)
    {
        if (IsEngineStarted)
        {
            bool foundSpeed = false;

            float distance = 0.0f;
            Vector2 normal = Vector2.up;

            Vector3 down = -transform.up;
            if (GetGroundDistanceAndNormal(m_transform.position, down, radius + raycastPadding, ref distance, ref normal))
            {
                Vector3 groundPos = m_transform.position + (down * distance);

                // The previous step must also have hit so that m_lastGroundPos is meaningful; the
                // deltaTime check prevents division by zero.
                if (m_isOnGround && deltaTime > float.Epsilon)
                {
                    Vector3 groundTravelVel = (groundPos - m_lastGroundPos) / deltaTime;
                    // Example: the contact moves 0.1 along the tangent in 0.02 s, giving 5
                    // units/s; with radius 0.5 that is 10 rad/s.
                    float forwardSpeed = Vector2.Dot(groundTravelVel, GeometryUtils.RotateRight(normal));

                    m_rotationSpeed = forwardSpeed / radius;
                    foundSpeed = true;
                }

                m_lastGroundPos = groundPos;
                m_isOnGround = true;
            }
            else
            {
                m_isOnGround = false;
            }

            if (!foundSpeed)
            {
                // Wheel isn't touching ground; decelerate until stopped
                if (m_rotationSpeed > 0.0f)
                {
                    // Decays toward zero from either side without overshooting. Example: a speed
                    // of 1 with deceleration 90 over 0.02 s would fall to -0.8 and is held at 0.
                    m_rotationSpeed = Mathf.Max(0.0f, m_rotationSpeed - (deceleration * deltaTime));
                }
                else
                {
                    m_rotationSpeed = Mathf.Min(0.0f, m_rotationSpeed + (deceleration * deltaTime));
                }
            }
        }
    }

    protected void Update()
    {
        if (IsEngineStarted)
        {
            m_rotation += m_rotationSpeed * Time.deltaTime;
            // m_rotation accumulates in radians without wrapping and is converted to degrees for
            // AngleAxis.
            m_transform.localRotation = m_initialLocalRot * Quaternion.AngleAxis(m_rotation * Mathf.Rad2Deg, rotationAxis);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (ModelIsValid)
        {
            // Down to ground vector
            Gizmos.color = Color.white;
            Gizmos.DrawLine(m_transform.position, m_transform.position + (transform.up * -(radius + raycastPadding)));
        }
    }
}
