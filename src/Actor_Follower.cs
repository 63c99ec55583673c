using UnityEngine;

public class Actor_Follower : Actor
{
    public CommentMessageBag commentMessageBagAppear;

    public CommentMessageBag commentMessageBagDisappear;

    public float FollowDistance = 20f;
    private float m_FollowDistance = 20f;

    private float absDif = 20;
    private float speedDif = 10;

    [Header("effect")]
    public GameObject giftEffect;
    public UIWidget giftEffectWidget;

    private Rigidbody2D m_rigidbody2D;

    static public Actor_Follower Instance = null;

    bool m_FollowClose = false;

    public bool OnContented
    {
        get { return m_OnContented; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_rigidbody2D = GetComponent<Rigidbody2D>();
        m_FollowDistance = FollowDistance;
        Instance = this;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (Mission.Instance.IsRunningOrStopped && !m_SantaYetiAppear)
        {
            m_SantaYetiAppear = true;
            commentMessageBagAppear.Speak(true);
        }
        m_OnContented = false;
        Item_Booster.Used += OnUsed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Item_Booster.Used -= OnUsed;
    }


    public Vector3 CurrentPosition
    {
        get { return transform.position; }
    }


    void OnUsed(Item_Booster usedBooster)
    {
        if (usedBooster)
        {
            // A zero gap pulls the follower straight to the player.
            m_FollowDistance = 0f;
        }
    }


    void OnTriggerEnter2D(Collider2D collider)
    {
        var player = collider.GetComponent<Player>();

        if (player)
        {
            GUIPiece.Get<GUIPiece_SantaGift>().ShowAddedGift(transform.position);

            commentMessageBagDisappear.Speak(true);

            // Stops the gap shrinking and restores the configured distance for the next
            // appearance.
            CancelInvoke("ChangeDistance");
            ChangeDistanceStart = false;
            m_FollowDistance = FollowDistance;
            m_OnContented = true;
            m_SantaYetiAppear = false;
        }
    }

    /// <summary>
    /// Holds the follower ahead of the player's actor. While the gap exceeds m_FollowDistance it
    /// speeds up or slows down toward the player's speed minus speedDif; once inside, it copies the
    /// player's x speed exactly.
    /// </summary>
    protected override void ApplySpeedLimit()
    {
        if (Player.Instance != null)
        {
            // Tumble and piledrive player states leave the follower's velocity untouched.
            if(Player.Instance is Player_Tumble || Player.Instance is Player_Piledrive)
            {
                return;
            }

            actor = Player.Instance.Actor;

            distance = transform.position.x - actor.transform.position.x;

            if (distance > m_FollowDistance)
            {
                speed = m_rigidbody2D.velocity.magnitude;
                speedDelta = actor.Velocity.magnitude - speed - speedDif;

                // Rescales the follower's own velocity by the relative speed change. If the
                // follower is at rest, speed is zero and this divides by zero.
                velocityDelta = m_rigidbody2D.velocity * (speedDelta / speed) * m_rigidbody2D.mass;

                // Clamps the x speed to at least absDif (20), so the follower never stops or
                // reverses while it trails behind its target gap.
                absDelta = Mathf.Max(Mathf.Abs(m_rigidbody2D.velocity.x + velocityDelta.x), absDif);

                m_rigidbody2D.velocity = new Vector2(absDelta, m_rigidbody2D.velocity.y);
            }
            else if(distance < m_FollowDistance || m_FollowClose)
            {
                m_FollowClose = true;

                m_rigidbody2D.velocity = new Vector2(actor.Velocity.x, m_rigidbody2D.velocity.y);

                if (!ChangeDistanceStart)
                {
                    ChangeDistanceStart = true;
                    // Starts closing the gap by one unit every 2 to 3 seconds after a 2 second
                    // delay; from 20 that reaches 0 in roughly 40 to 60 seconds.
                    InvokeRepeating("ChangeDistance", 2f, Random.Range(2f, 3f));

                    commentMessageBagAppear.Speak(true);
                }
            }
        }

    }

    void ChangeDistance()
    {
        if (m_FollowDistance > 0f)
        {
            m_FollowDistance--;
        }
        else
        {
            CancelInvoke("ChangeDistance");
        }
    }

    bool ChangeDistanceStart;

    Actor actor;
    Vector2 velocityDelta;
    Vector2 force;
    float absDelta;

    float speed;
    float speedDelta;

    float distance;

    static bool m_OnContented;
    public static bool m_SantaYetiAppear = false;
}
