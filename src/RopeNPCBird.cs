/*
 * A bird sitting on a rope, driven by an Idle, TakeOff and Fly state machine. While Idle it plays
 * random idle clips at random intervals. Touching its trigger or hitting the rope starts TakeOff,
 * which picks a random flight velocity and facing, plays the effect and sound, and disables the
 * collider. Early in TakeOff it leaves the rope, so OnRopeUpdate stops moving it. In Fly it loops
 * the fly clip, raises PlayerInteracted and despawns after flyLifetime, while Update moves it
 * along the velocity with ramps for acceleration and turning.
 */
using UnityEngine;

public class RopeNPCBird : RopeNPC
{
    private enum State
    {
        Idle,
        TakeOff,
        Fly
    }

    /// <summary>
    /// Range of seconds between idle clips. OnEnable rolls a fresh value so pooled birds start out
    /// of step.
    /// </summary>
    public FloatRange idleDelay = new FloatRange(1f, 3f);
    public float takeOffDuration = 0.5f;
    public float flyAccelerationDuration = 0.5f;
    public float flyRotationDuration = 0.5f;
    public float flyLifetime = 6f;

    public Transform rotateNode;
    public GameObject takeOffEffect;
    public RandomSoundEffect takeOffSound;

    public Animation anim;
    public AnimationClip[] idleClips;
    public AnimationClip takeOffClip;
    public AnimationClip flyClip;

    public FloatRange flyAngle;
    public FloatRange flySpeed;
    public FloatRange flyZVel;

    private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
    private Collider2D m_collider;

    private float m_idleTimer;

    private Vector3 m_flyVelocity;
    private Quaternion m_flyRotation;

    private float m_velocityPercent;
    private float m_rotationPercent;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.GetComponent<Player>())
        {
            StartFlying();
        }
    }

    protected void Awake()
    {
        m_collider = GetComponent<Collider2D>();

        // Hooks the callbacks in Awake, which Unity runs before OnEnable, so they are in place
        // before OnEnable enters Idle.
        m_state.StateEntered += OnStateEntered;
        m_state.StateUpdated += OnStateUpdated;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // TakeOff disables the collider, so a pooled bird needs it back on before it can be
        // triggered again.
        m_collider.enabled = true;

        //add some variation
        m_idleTimer = idleDelay.GetRandomValue();
        // m_rotationPercent is not reset here, but StartFlying resets both percentages before they
        // are used.
        m_velocityPercent = 0;

        rotateNode.localRotation = Quaternion.identity;
        m_flyVelocity = Vector3.zero;
        m_flyRotation = Quaternion.identity;

        m_state.SetState(State.Idle, false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    void Update()
    {
        m_state.UpdateState();

        if (m_state.State == State.Idle)
        {
            m_idleTimer -= Time.deltaTime;

            if (m_idleTimer <= 0)
            {
                // idleClips must be non-empty, because the integer Random.Range picks an index
                // below Length.
                anim.Play(idleClips[Random.Range(0, idleClips.Length)].name);
                m_idleTimer = idleDelay.GetRandomValue();
            }
        }
        else
        {
            // Each ramp climbs from 0 to 1 over its duration, so at a steady 60 fps and 0.5 s it
            // reaches 1 after about 30 frames.
            m_velocityPercent = Mathf.Min(1f, m_velocityPercent + Time.deltaTime / flyAccelerationDuration);
            m_rotationPercent = Mathf.Min(1f, m_rotationPercent + Time.deltaTime / flyRotationDuration);

            transform.position += m_flyVelocity * Time.deltaTime * m_velocityPercent;

            rotateNode.localRotation = Quaternion.Slerp(Quaternion.identity, m_flyRotation, m_rotationPercent);

            // drops with rope if it gets hit while flying
            if (!IsAttachedToRope)
            {
                // Once off the rope, the body's tilt from CalculateAttachmentRotation eases back
                // toward upright at the same rate as the rotation ramp.
                transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.identity, m_rotationPercent);
            }
        }
    }

    public override void OnPlayerHitRope()
    {
        StartFlying();
    }

    void StartFlying()
    {
        // Only an idle bird can take off, so repeated triggers and rope hits during flight are
        // ignored.
        if (m_state.State == State.Idle)
        {
            m_state.SetState(State.TakeOff, false);

            float angle = flyAngle.GetRandomValue();
            float speed = flySpeed.GetRandomValue();

            m_velocityPercent = 0;
            m_rotationPercent = 0;

            // The angle is in degrees and sets the x/y direction, while z gets its own random
            // speed. For example, an angle of 90 and a speed of 4 give (0, 4, z).
            m_flyVelocity.Set(
                Mathf.Cos(angle * Mathf.Deg2Rad) * speed,
                Mathf.Sin(angle * Mathf.Deg2Rad) * speed, 
                flyZVel.GetRandomValue()
            );

            // The facing ignores height and points opposite the horizontal velocity. A near-zero
            // direction, as with an angle of 90 and a z velocity of 0, falls back to identity
            // because LookRotation needs a non-zero vector.
            Vector3 direction = new Vector3(-m_flyVelocity.x, 0, -m_flyVelocity.z);
            m_flyRotation = (direction.sqrMagnitude > 1e-3f) ? Quaternion.LookRotation(direction) : Quaternion.identity;
        }
    }

    void OnStateEntered(State state)
    {
        switch (state)
        {
            case State.TakeOff:

                anim.Play(takeOffClip.name);
                anim[takeOffClip.name].wrapMode = WrapMode.Once;

                if (takeOffEffect)
                {
                    Instantiate(takeOffEffect, transform.position, Quaternion.identity);
                }

                if (takeOffSound)
                {
                    takeOffSound.PlayRandomSound();
                }

                // Turning the collider off stops further OnTriggerEnter2D calls while the bird
                // leaves.
                m_collider.enabled = false;

                break;

            case State.Fly:

                anim.Play(flyClip.name);
                anim[flyClip.name].speed = 3f;
                anim[flyClip.name].wrapMode = WrapMode.Loop;

                if(PlayerInteracted != null)
                    PlayerInteracted();

                break;
        }
    }

    void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
            case State.TakeOff:

                // The bird detaches at 0.1 s, or at takeOffDuration if that is shorter. With the
                // default 0.5 it detaches at 0.1 s and switches to Fly at 0.5 s.
                if (stateGameTime >= Mathf.Min(0.1f, takeOffDuration))
                {
                    IsAttachedToRope = false;
                }

                if (stateGameTime >= takeOffDuration)
                {
                    m_state.SetState(State.Fly, false);
                }

                break;

            case State.Fly:

                if (stateGameTime >= flyLifetime)
                {
                    Pool.Despawn(gameObject);
                }

                break;
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        // Both edges of this fan use flySpeed.min and leave out the z velocity.
        Vector3 flyVelocityMin = new Vector3(
            Mathf.Cos(flyAngle.min * Mathf.Deg2Rad) * flySpeed.min,
            Mathf.Sin(flyAngle.min * Mathf.Deg2Rad) * flySpeed.min
        );

        Vector3 flyVelocityMax = new Vector3(
            Mathf.Cos(flyAngle.max * Mathf.Deg2Rad) * flySpeed.min,
            Mathf.Sin(flyAngle.max * Mathf.Deg2Rad) * flySpeed.min
        );

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + flyVelocityMin);
        Gizmos.DrawLine(transform.position, transform.position + flyVelocityMax);
        Gizmos.DrawLine(transform.position + flyVelocityMin, transform.position + flyVelocityMax);
    }
}
