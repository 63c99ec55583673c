/*
 * A mounted state in which the ice cracks one stage at a time from hard landings, damage hits or a
 * repeating timer. Each crack uses the hit counter as an index into the crack objects and the
 * shader cutoff values, then advances it. Once the counter reaches hitsToShatter, the timer stops
 * and the next damage hit spawns a shatter effect and passes to the base handler. OnEnable resets
 * the counter, the timer and the visuals.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player_IceCube : Player_Mounted
{
	[Header("Ice Cube")]
	public float delayBeforeAutoHit = 3;
	public float landCrackSpeed = 30;
	public int hitsToShatter = 3;
	public MeshRenderer iceCubeMesh;
	public string crackShaderCutoffVar = "_OverlayCutoff";
	public string crackShaderAlphaVar = "_OverlayAlpha";
	public List<float> crackShaderCutoffValues = new List<float>();
	public List<GameObject> crackObjects = new List<GameObject>();
	public GameObject mountEffectPrefab;
	public GameObject crackEffectPrefab;
	public GameObject shatterEffectPrefab;
	
	private bool m_hasSpawnedMountEffect = false;
	private int m_hitsReceived = 0;
	private float m_autoHitTimer = 0;
	
	protected override void OnCollided(Actor.ContactInfo contactInfo)
	{
		// Only impacts faster than landCrackSpeed along the normal crack the ice. With a speed of
		// 35 against a threshold of 30, the ice cracks.
		if (contactInfo.normalSpeed > landCrackSpeed)
		{
			Crack();
		}
		
		base.OnCollided(contactInfo);
	}
	
	protected override bool HandleDamageCollision(DamageFlags damageFlags)
	{
        if (!enabled) { return false; }

		// Landing and timer cracks also raise the counter. With hitsToShatter at 3, the fourth
		// crack from any source makes the next hit shatter.
		if (m_hitsReceived < hitsToShatter)
		{
			Crack();
			return true;
		} else {
			if (shatterEffectPrefab)
			{
				Pool.Spawn(shatterEffectPrefab, transform.position, transform.rotation);
			}
			
			return base.HandleDamageCollision(damageFlags);
		}
	}
	
	private void Crack()
	{
		// Short or null entries are skipped, so extra cracks add no visual stage but still count.
		if (crackObjects.Count > m_hitsReceived && crackObjects[m_hitsReceived])
		{
			crackObjects[m_hitsReceived].SetActive(true);
		}
		
		if (crackShaderCutoffValues.Count > m_hitsReceived)
		{
			iceCubeMesh.material.SetFloat(crackShaderCutoffVar, crackShaderCutoffValues[m_hitsReceived]);
			iceCubeMesh.material.SetFloat(crackShaderAlphaVar, 1);
		}
		
		m_hitsReceived++;
        
        if (crackEffectPrefab)
        {
	        Pool.Spawn(crackEffectPrefab, transform.position, transform.rotation);
        }
	}

    protected override void OnEnable()
    {
        base.OnEnable();

        m_hasSpawnedMountEffect = false;
        m_hitsReceived = 0;
        m_autoHitTimer = delayBeforeAutoHit;

        crackObjects.ForEach(obj =>
        {
            if (obj) { obj.SetActive(false); } 
        });

        iceCubeMesh.material.SetFloat(crackShaderCutoffVar, 1);
        iceCubeMesh.material.SetFloat(crackShaderAlphaVar, 0);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (IsDisabling) { return; }

        if (!m_hasSpawnedMountEffect && mountEffectPrefab)
        {
            Pool.Spawn(mountEffectPrefab, transform.position, transform.rotation);
            m_hasSpawnedMountEffect = true;
        }

        if (m_hitsReceived < hitsToShatter)
        {
            // Inside FixedUpdate, deltaTime is the fixed step, so with a delay of 3 a crack lands
            // every three seconds.
            m_autoHitTimer -= Time.deltaTime;

            if (m_autoHitTimer <= 0)
            {
                Crack();

                m_autoHitTimer = delayBeforeAutoHit;
            }
        }
    }
}
