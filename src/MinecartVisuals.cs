/*
 * Drives a purely visual tilt of an actor's model. While the actor is airborne the tilt eases
 * toward a random target angle; on landing it gets an impulse from the last air velocity and then
 * accelerates back to level, with a small bounce. Each Update runs the tilt simulation and then
 * writes the angle into the model's local rotation. It also raises the model's position by the
 * height a point on a circle of radius wheelBaseHalfWidth gains at that angle. Tilt and tilt speed
 * are reset on every enable, and without an Actor that has a model the component disables itself.
 */
using UnityEngine;

public class MinecartVisuals : MonoBehaviour
{
    public float wheelBaseVerticalOffset = -1.0f;
    public float wheelBaseHalfWidth = 1.0f;
    /// <summary>
    /// Range, in degrees, from which the size of each new airborne target tilt is drawn; its sign
    /// is chosen separately at takeoff.
    /// </summary>
    public FloatRange airTilt = new FloatRange(10.0f, 20.0f);
    public float airTiltFilter = 1.0f;
    public float groundHitTiltImpulseRatio = 0.1f;
    public float groundTiltAcceleration = 90.0f;
    public float groundTiltBounce = 0.5f;
    public float minGroundTiltBounceSpeed = 30.0f;
    /// <summary>
    /// Applied only to the landing impulse; the ground acceleration that follows is not clamped by
    /// it.
    /// </summary>
    public float maxTiltSpeed = 90.0f;

    private Actor m_actor;
    private Vector3 m_initialModelLocalPosition;
    private float m_tilt;
    private float m_tiltSpeed;
    /// <summary>
    /// Starts true on enable, so the first airborne frame picks a target tilt and the first
    /// grounded frame applies no landing impulse.
    /// </summary>
    private bool m_wasOnGround;
    /// <summary>
    /// Recorded on every airborne frame, so on the landing frame it holds the velocity from just
    /// before touchdown.
    /// </summary>
    private Vector2 m_lastAirVelocity;
    private float m_targetAirTilt;

    private void Awake()
    {
        m_actor = GetComponent<Actor>();
        if (m_actor && m_actor.model)
        {
            // Cached so UpdateModel can rebuild the position from this base each frame instead of
            // accumulating offsets.
            m_initialModelLocalPosition = m_actor.model.transform.localPosition;
        }
    }

    private void OnEnable()
    {
        if (!m_actor || !m_actor.model)
        {
            // Disabling here keeps Update from ever running against a missing actor or model.
            enabled = false;
            return;
        }

        m_tilt = 0.0f;
        m_tiltSpeed = 0.0f;
        m_wasOnGround = true;
    }

    private void UpdateTiltPhysics()
    {
        if (m_actor.OnGround)
        {
            if (!m_wasOnGround)
            {
                // Calculate slope velocity component and tilt impulse
                float upSpeed = Vector2.Dot(m_lastAirVelocity, transform.up);
                // Only a downward approach along the cart's up axis gives an impulse, and it
                // scales with the current tilt, so a level landing gives zero tilt speed. Example:
                // upSpeed -10, half width 1, ratio 0.1, tilt 15 gives -10 * 57.3 * 0.1 * 15 ≈
                // -859, clamped to -90 deg/s.
                if (upSpeed < 0)
                {
                    m_tiltSpeed = (upSpeed / wheelBaseHalfWidth) * Mathf.Rad2Deg * groundHitTiltImpulseRatio * m_tilt;
                    m_tiltSpeed = Mathf.Clamp(m_tiltSpeed, -maxTiltSpeed, maxTiltSpeed);
                }
                else
                {
                    m_tiltSpeed = 0.0f;
                }
            }

            // Rotate upwards or downwards until vertical
            if (m_tilt > 0.0f)
            {
                // A positive tilt is pulled toward zero. When it crosses zero the speed is scaled
                // by groundTiltBounce; if the scaled speed is still faster than
                // minGroundTiltBounceSpeed, tilt and speed carry on into the negative branch,
                // otherwise both snap to zero. Example: bounce 0.5 turns -80 into -40 and keeps
                // going, but -50 becomes -25 and snaps.
                m_tiltSpeed -= groundTiltAcceleration * Time.deltaTime;
                m_tilt += m_tiltSpeed * Time.deltaTime;
                if (m_tilt <= 0.0f)
                {
                    m_tiltSpeed *= groundTiltBounce;
                    if (-m_tiltSpeed <= minGroundTiltBounceSpeed)
                    {
                        m_tilt = 0.0f;
                        m_tiltSpeed = 0.0f;
                    }
                }
            }
            else if (m_tilt < 0.0f)
            {
                // Mirror of the positive case: the speed is pushed upward, scaled by
                // groundTiltBounce at the crossing, then compared directly with
                // minGroundTiltBounceSpeed.
                m_tiltSpeed += groundTiltAcceleration * Time.deltaTime;
                m_tilt += m_tiltSpeed * Time.deltaTime;
                if (m_tilt >= 0.0f)
                {
                    m_tiltSpeed *= groundTiltBounce;
                    if (m_tiltSpeed <= minGroundTiltBounceSpeed)
                    {
                        m_tilt = 0.0f;
                        m_tiltSpeed = 0.0f;
                    }
                }
            }

            m_wasOnGround = true;
        }
        else
        {
            if (m_wasOnGround)
            {
                // A fresh size is drawn at each takeoff. Its sign follows the tilt speed at that
                // moment, with a coin flip when the speed is exactly zero.
                m_targetAirTilt = airTilt.GetRandomValue();
                if (m_tiltSpeed < 0.0f || (m_tiltSpeed == 0.0f && Random.Range(0, 2) == 1))
                {
                    m_targetAirTilt = -m_targetAirTilt;
                }

                m_wasOnGround = false;
            }

            // Rotate towards our air tilt
            m_tilt = Mathf.Lerp(m_tilt, m_targetAirTilt, airTiltFilter * Time.deltaTime);

            // Record air velocity for later
            m_lastAirVelocity = m_actor.Velocity;
        }
    }

    private void UpdateModel()
    {
        // Set model rotation
        m_actor.model.transform.localEulerAngles = new Vector3(m_tilt, 0.0f, 0.0f);

        // Set relative model position
        float verticalOffset = 0.0f;
        if (!Mathf.Approximately(m_tilt, 0.0f))
        {
            // Rotating about a circle; we know the point on the circumference and the offset from the centre, so must
            // calculate the vertical offset along the sine component of the triangle from centre -> orbit point
            float x2 = (wheelBaseHalfWidth * wheelBaseHalfWidth);
            // The square root of r²(1 - cos θ) gives the lift. Example: r = 1 and tilt 20° gives
            // sqrt(1 - 0.9397) ≈ 0.246.
            verticalOffset = Mathf.Sqrt(x2 - x2 * Mathf.Cos(Mathf.Abs(m_tilt) * Mathf.Deg2Rad));
        }
        Vector3 localPos = m_initialModelLocalPosition;
        localPos.y += verticalOffset;
        // The raised base position is rotated by the tilt just written, so the offset follows the
        // model's new orientation.
        localPos = (m_actor.model.transform.localRotation * localPos);
        m_actor.model.transform.localPosition = localPos;
    }

    private void Update()
    {
        // Physics runs first so the model shows this frame's tilt.
        UpdateTiltPhysics();
        UpdateModel();
    }

    private void OnDrawGizmos()
    {
        Actor m_actor = GetComponent<Actor>();
        if (m_actor != null)
        {
            Gizmos.color = Color.red;
            // Draws the wheel base as a red segment along world Z through the actor, shifted by
            // wheelBaseVerticalOffset.
            Gizmos.DrawLine(m_actor.transform.position + new Vector3(0.0f, wheelBaseVerticalOffset, -wheelBaseHalfWidth),
                            m_actor.transform.position + new Vector3(0.0f, wheelBaseVerticalOffset, wheelBaseHalfWidth));
        }
    }
}
