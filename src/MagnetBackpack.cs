/*
 * Keeps a trigger-collider rigidbody on the player's position, so collectables it overlaps are
 * told to fly to the player. It also places a backpack model on the player's backpack node. Apply
 * and active effects spawn after enabling; disabling removes the active effect and plays an expiry
 * effect.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class MagnetBackpack : MonoBehaviour
{
    public Transform backpack;
    public GameObject applyEffectPrefab;
    public GameObject activeEffectPrefab;
    public GameObject expiryEffectPrefab;

    private Rigidbody2D m_rigidbody;
    private bool m_snapPosition;
    private GameObject m_activeEffectInstance;

    private void SpawnEffects()
    {
        if ((bool)applyEffectPrefab)
        {
            Pool.Spawn(applyEffectPrefab, base.transform.position, Quaternion.identity);
        }
        if ((bool)activeEffectPrefab)
        {
            m_activeEffectInstance = Pool.Spawn(activeEffectPrefab, base.transform.position, Quaternion.identity);
        }
    }

    protected void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
    }

    protected void OnEnable()
    {
        m_snapPosition = true;
        // A zero-delay Invoke runs SpawnEffects after OnEnable rather than inside it, and
        // OnDisable cancels it if it has not run yet.
        Invoke("SpawnEffects", 0f);
    }

    protected void OnDisable()
    {
        CancelInvoke();
        // The expiry effect only plays when an active effect was spawned, so disabling before the
        // deferred spawn ran shows no expiry effect.
        if ((bool)m_activeEffectInstance)
        {
            Pool.Despawn(m_activeEffectInstance);
            m_activeEffectInstance = null;
            if ((bool)expiryEffectPrefab)
            {
                Pool.Spawn(expiryEffectPrefab, base.transform.position, Quaternion.identity);
            }
        }
    }

    protected void LateUpdate()
    {
        if ((bool)Player.Instance)
        {
            if (m_snapPosition)
            {
                // The first update after enabling teleports the body; later updates use
                // MovePosition, which moves it during the next physics step.
                m_rigidbody.position = Player.Instance.transform.position;
                m_snapPosition = false;
            }
            else
            {
                m_rigidbody.MovePosition(Player.Instance.transform.position);
            }
        }
        if ((bool)BackpackNode.Instance)
        {
            Transform transform = BackpackNode.Instance.transform;
            backpack.transform.position = transform.position;
            backpack.transform.rotation = transform.rotation;
            backpack.gameObject.SetActive(true);
        }
        else
        {
            // With no backpack node, the model is hidden rather than left at its last pose.
            backpack.gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        Collectable component = collider.GetComponent<Collectable>();
        if ((bool)component && component.affectedByMagnet)
        {
            component.AttractToPlayer();
        }
    }
}
