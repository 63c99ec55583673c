/*
 * Holds one GameObject together with the PoolTable it belongs to and a settable in-use flag, all
 * given to the constructor.
 */
using UnityEngine;

// Stores a prefab instance that may or may not be active.
// This allows the pool to keep an instance stored away so it can be enabled later on.
public class PoolInstance {

	GameObject m_instance;
	bool m_inUse;
	PoolTable m_table;

	public PoolInstance( GameObject instance, bool inUse, PoolTable table ) {
		m_instance = instance;
		m_inUse = inUse;
		m_table = table;
	}

	public GameObject Instance { get { return m_instance; } }
	public PoolTable Table { get { return m_table; } }

	public bool InUse { get { return m_inUse; } set { m_inUse = value; } }
}
