/*
 * On enable, a master hardpoint waits one frame. Then, with probability spawnChance, it picks a
 * random eligible slave to its left and spawns a pooled Rope between the two. Candidates come from
 * the static RopeHardpointSlave.availableHardpoints list. Each must pass CanAttach, a category
 * match, a trapezoid-shaped distance window and the prefab's WouldCollide test. The rope is
 * despawned when the master is disabled, and selection gizmos draw the search window.
 */
using UnityEngine;

public class RopeHardpointMaster : MonoBehaviour
{
    /// <summary>
    /// Distances are measured along negative x, so with the defaults a slave must sit between 10
    /// and 80 units to the left of the master.
    /// </summary>
    public float minDistance = 10f;
    public float maxDistance = 80f;
    public float verticalToleranceFar = 20f;
    public float verticalToleranceNear = 4f;
    /// <summary>
    /// The float Random.Range includes both ends, so a value of 1 always tries to attach, and 0
    /// tries only on a roll of exactly 0.
    /// </summary>
    public float spawnChance = 1f;
    
    public string ropeCategory;
    public Rope ropePrefab;

    private Rope m_rope;
    private bool m_isAttached;

	private bool m_debugIsSelected;
    
	/// <summary>
	/// Becomes true only after a rope has actually been spawned and attached, and OnEnable resets
	/// it.
	/// </summary>
	public bool IsAttached { get { return m_isAttached; } }

    void OnEnable()
    {   
		m_isAttached = false;

        //try attach in next frame to ensure all ropeslaves have been initialised (resets visibilitymonitor)
        Invoke("TryAttach", 0);
    }

    void TryAttach()
    {
        if (Random.Range(0f, 1f) <= spawnChance)
        {
            RopeHardpointSlave slave = FindAvailableSlave();

            if (slave)
            {
                // The rope is spawned at the slave's position with no rotation, then given both
                // hardpoints through Attach.
                m_rope = Pool.Spawn<Rope>(ropePrefab, slave.transform.position, Quaternion.identity);
                m_rope.Attach(this, slave);
				m_isAttached = true;
            }
        }
    }

    RopeHardpointSlave FindAvailableSlave()
    {
        System.Collections.Generic.List<RopeHardpointSlave> suitableSlaves = RopeHardpointSlave.availableHardpoints.FindAll(
		delegate(RopeHardpointSlave slave)
        {
			if(!slave.CanAttach) return false;

			// Categories are compared only when both are non-empty, so an empty category on either
			// side matches anything.
			if (!string.IsNullOrEmpty(slave.ropeCategory) && !string.IsNullOrEmpty(ropeCategory))
              	if (slave.ropeCategory != ropeCategory) return false;

            Vector3 diff = slave.transform.position - transform.position;

            if (diff.x >= -maxDistance && diff.x <= -minDistance)
            {
                // This coarse test uses the far tolerance, which is the widest band with the
                // default values, before the distance-scaled test below.
                if (diff.y <= verticalToleranceFar && diff.y >= -verticalToleranceFar)
                {
                    // The ratio uses -diff.x minus minDistance, so it is 0 at minDistance and 1 at
                    // maxDistance. With the defaults, diff.x = -10 gives a tolerance of 4 and
                    // diff.x = -80 gives a tolerance of 20, matching the drawn gizmo.
                    float dist = (-diff.x - minDistance) / (maxDistance - minDistance);

                    // Lerp clamps dist to 0..1, so with the defaults diff.x = -45 gives dist 0.5
                    // and a vertical tolerance of 12.
                    float verticalDiff = Mathf.Lerp(verticalToleranceNear, verticalToleranceFar, dist);

					// The && short-circuits, so WouldCollide runs only for slaves already inside
					// the vertical band.
					bool bCanAttach = (diff.y <= verticalDiff && diff.y >= -verticalDiff) 
						&& (!ropePrefab.WouldCollide(transform.position, slave.transform.position));

					return bCanAttach;
                }
            }

            return false;
        });

        if (suitableSlaves.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index is always valid, and
            // every suitable slave is equally likely.
            return suitableSlaves[Random.Range(0, suitableSlaves.Count)];
        }
            
        return null;
    }

    void OnDisable()
    {
        if (m_rope)
        {
            Pool.Despawn(m_rope.gameObject);
            m_rope = null;
        }
    }

    void OnDrawGizmos()
    {
        //prevent the gizmo when the object is selected, because it screws up the view
        if (!m_debugIsSelected)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(transform.position, 0.2f);
        }

        // OnDrawGizmosSelected sets this flag, which suppresses the small sphere on the next
        // OnDrawGizmos call, and that call then clears it.
        m_debugIsSelected = false;
    }

    void OnDrawGizmosSelected()
    {
        m_debugIsSelected = true;

        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.3f);

        Gizmos.color = Color.green;
        // The far edge sits at x = -maxDistance spanning ±verticalToleranceFar, and the near edge
        // at x = -minDistance spanning ±verticalToleranceNear. Together they outline the window
        // FindAvailableSlave accepts, and the red lines join the near edge to the master.
        Vector3 far1 = transform.position + new Vector3(-maxDistance, verticalToleranceFar);
        Vector3 far2 = transform.position + new Vector3(-maxDistance, -verticalToleranceFar);

        Vector3 near1 = transform.position + new Vector3(-minDistance, verticalToleranceNear);
        Vector3 near2 = transform.position + new Vector3(-minDistance, -verticalToleranceNear);

        Gizmos.DrawLine(far1, near1);
        Gizmos.DrawLine(near1, near2);
        Gizmos.DrawLine(near2, far2);
        Gizmos.DrawLine(far2, far1);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(near1, transform.position);
        Gizmos.DrawLine(near2, transform.position);
    }
}
