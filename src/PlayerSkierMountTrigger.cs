/*
 * A trigger that lets the player mount a new ride. OnPlayerTrigger asks the player to TryMount
 * with this trigger, which can call back into Mount. If no mount results, it plays a pass effect.
 * Mount swaps the player for a spawned prefab, despawns the old player object, removes or hides
 * this trigger, and gives the new player random attachments. IsMountable blocks mounting while the
 * component is disabled or within initialMountDelay seconds of enabling.
 */
using UnityEngine;

public class PlayerSkierMountTrigger : PlayerTrigger
{
	public AvalancheDestroyable destroyableOwner;
	public Player prefab;
	public float spawnRotationOverride;
	public Vector3 velocityOverride;
	public bool startIgnited;
	public bool disableOnMount;
	public bool instantMount;
	public string mountCategory = "unknown";
	public float initialMountDelay = 1.0f;
	public bool usePlayerPosition = true;
	public bool usePlayerRotation = true;
	public bool disableOnPass = false;
	public GameObject passEffect;
	public bool destroyOnMount = true;
	public Attachment[] randomAttachments;
	public int numInitialRandomAttachments = 1;
	private Actor m_actor;
	private float m_startTime;

	public bool IsMountable(Player current)
	{
		if (!enabled)
			return false;

		// m_startTime is reset in OnEnable, so the delay is counted from each activation, not from
		// scene start.
		if (Time.time - m_startTime < initialMountDelay)
			return false;

		return true;
	}

	public Player Mount(Player current, bool sendEvents)
	{
		Quaternion rotation;
		// Rotation priority: a non-zero spawnRotationOverride angle, then the player's rotation,
		// then this trigger's rotation. A value of exactly 0 means no override.
		if (spawnRotationOverride != 0)
		{
			rotation = Quaternion.AngleAxis(spawnRotationOverride, Vector3.forward);
		}
		else if(usePlayerRotation)
		{
			rotation = current.transform.rotation;
		}
		else
		{
			rotation = this.transform.rotation;
		}

		// m_actor is this object's own Actor component, read in Start, and may be null when none
		// is attached.
		Player player = current.Mount(prefab, 
			usePlayerPosition ? current.transform.position : this.transform.position,
			rotation, 
			startIgnited, 
			velocityOverride, 
			m_actor, 
			sendEvents);
		
		Pool.Despawn(current.gameObject);

		// Only one of these three happens, in this order: hide, hand off to the owning
		// destroyable, or despawn.
		if(disableOnMount)
		{
			gameObject.SetActive(false);
		}
		else if (destroyableOwner)
		{
			destroyableOwner.Destroy(current);
		}
		else if (destroyOnMount)
		{
			Pool.Despawn(gameObject);
		}

		// Set Mount VO event on the new player after it has mounted.
		player.SendVOEvent(VOEvent.Mount, null);

		// Attachments are picked uniformly with replacement, so the same one can be drawn more
		// than once.
		if (this.randomAttachments.Length > 0 && this.numInitialRandomAttachments > 0)
		{
			for (int index = 0; index < this.numInitialRandomAttachments; ++index)
			{
				Attachment attachment = this.randomAttachments[Random.Range(0, this.randomAttachments.Length)];

				player.TryAttach(attachment, false, sendEvents);
			}
		}
		
		return player;
	}

	protected override void OnPlayerTrigger(Player player)
	{
		player = player.TryMount(this, true);

		// A null result from TryMount means no mount happened, so the player just passed through.
		if (!player)
		{
			if (passEffect)
			{
				Pool.Spawn(passEffect, transform.position, transform.rotation);
			}

			if (disableOnPass)
				gameObject.SetActive(false);
		}
	}

	void Start()
	{
		m_actor = GetComponent<Actor>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_startTime = Time.time;
	}
}
