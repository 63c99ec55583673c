/*
 * Keeps one shared pool that hands out reusable copies of prefabs and takes them back, with one
 * PoolTable per prefab. The static methods forward to Instance, and they return null or do nothing
 * while no pool exists. DoSpawn gets or creates the prefab's table, puts the instance under this
 * transform and records which table owns it so DoDespawn can route it back. A despawn only hides
 * and queues the object and re-enables this component, so the next Update moves queued objects to
 * the free lists and then disables the component again. Location load and unload events drive
 * preallocation and full release.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Pool : MonoBehaviour {

	#region Static

	/// <summary>
	/// Set in Awake; until then every static accessor below returns null or does nothing.
	/// </summary>
	public static Pool Instance;

	[Serializable]
	public class Preallocation {
		public string name;
		public GameObject prefab;
		public int count;
	}

	public delegate void DespawnedDelegate( GameObject obj );
	/// <summary>
	/// Called by PoolTable.Despawn with each object just after it is hidden and queued.
	/// </summary>
	public static DespawnedDelegate Despawned;

	#endregion

	#region Fields

	/// <summary>
	/// Same tables as the values of m_prefabToTable; Update walks this list and DoReleaseAll
	/// empties it.
	/// </summary>
	[SerializeField] List<PoolTable> m_tables = new List<PoolTable>();

	// Track reference objects to pooled objects
	Dictionary<GameObject, PoolTable> m_prefabToTable = new Dictionary<GameObject, PoolTable>();
	/// <summary>
	/// Filled by DoSpawn and read by DoDespawn to tell pooled objects from others; an entry is
	/// overwritten when the object is spawned again and removed only by DoDespawnAll or
	/// DoReleaseAll.
	/// </summary>
	Dictionary<GameObject, PoolTable> m_instanceToTable = new Dictionary<GameObject, PoolTable>();

	#endregion

	#region Static Accessors

	/// Return all the pool tables
	public static List<PoolTable> Tables {
		get {
			return Instance ? Instance.m_tables : null;
		}
	}

	/// Get the pool table for a prefab
	public static PoolTable GetTable( GameObject prefab ) {
		// Creates a table for an unseen prefab, so this is non-null whenever a pool exists.
		return Instance ? Instance.GetOrCreateTable( prefab ) : null;
	}

	// Spawn a pooled instance of the prefab
	public static GameObject Spawn( GameObject prefab ) {
		return Instance ? Instance.DoSpawn( prefab, Vector3.zero, Quaternion.identity ) : null;
	}

	// Spawn a pooled instance of the prefab
	public static GameObject Spawn( GameObject prefab, Vector3 position, Quaternion rotation ) {
		return Instance ? Instance.DoSpawn( prefab, position, rotation ) : null;
	}

	// Despawn an instance of a prefab
	public static void Despawn( GameObject obj ) {
		if( Instance )
			Instance.DoDespawn( obj );
	}

	// Spawn a pooled instance of the prefab
	public static T Spawn<T>( T prefab ) where T : Component {
		if( Instance ) {
			// The instance is looked up by its GameObject, so the result is null when T is not on
			// the spawned root.
			GameObject result = Instance.DoSpawn( prefab.gameObject, Vector3.zero, Quaternion.identity );
			if( result )
				return result.GetComponent<T>();
		}
		return null;
	}

	// Spawn a pooled instance of the prefab
	public static T Spawn<T>( T prefab, Vector3 position, Quaternion rotation  ) where T : Component {
		if( Instance ) {
			GameObject result = Instance.DoSpawn( prefab.gameObject, position, rotation );
			if( result )
				return result.GetComponent<T>();
		}
		return null;
	}

	public static void Despawn<T>( T obj ) where T : Component {
		if( Instance )
			Instance.DoDespawn( obj.gameObject );
	}

	// Despawn all instances in the pool
	public static void DespawnAll() {
		if( Instance )
			Instance.DoDespawnAll();
	}

	// Release all instances in the pool. Call this when leaving your level.
	public static void ReleaseAll() {
		if( Instance )
			Instance.DoReleaseAll();
	}

	#endregion

	#region Instance Accessors

	// Get the total instances of a prefab that are active.
	public int GetActiveCount( GameObject prefab ) {
		PoolTable table;
		// Unlike GetTable, an unknown prefab gives 0 and no table is created.
		if( m_prefabToTable.TryGetValue( prefab, out table ) )
			return table.ActiveCount;
		return 0;
	}

	// Get the pool table for the prefab, creating it if needed.
	PoolTable GetOrCreateTable( GameObject prefab ) {
		PoolTable table;

		if( !m_prefabToTable.TryGetValue( prefab, out table ) ) {
			table = new PoolTable( prefab );
			m_prefabToTable[prefab] = table;
			m_tables.Add( table );
		}

		return table;
	}
	
	#endregion

	#region Static Functions

	void DoPreallocate( GameObject prefab, int count ) {
		GetOrCreateTable( prefab ).Preallocate( count );
	}

	GameObject DoSpawn( GameObject prefab, Vector3 position, Quaternion rotation ) {
		// Turns Update on for the next frame so the tables run their per-frame processing.
		enabled = true;
		PoolTable table = GetOrCreateTable( prefab );
		GameObject instance = table.Spawn( position, rotation );
		// Puts every spawned instance under the pool, so OnLocationOriginChanged shifts it along
		// with the other children.
		instance.transform.parent = transform;

		m_instanceToTable[instance] = table;

		return instance;
	}

	void DoDespawn( GameObject obj ) {
		if( !obj )
			return;

		// Hide game objects managed by pools until next update
		PoolTable table;
		// Objects that were never spawned through the pool are destroyed instead of queued.
		if( m_instanceToTable.TryGetValue( obj, out table ) ) {
			table.Despawn( obj );
			enabled = true;
		} else {
			Destroy( obj );
		}
	}

	void DoDespawnAll() {
		foreach( var pair in m_instanceToTable )
			pair.Value.Despawn( pair.Key );
		m_instanceToTable.Clear();
		enabled = true;
	}

	/// <summary>
	/// Destroys every pooled object and forgets all tables; the component turns off because nothing
	/// is left to process.
	/// </summary>
	void DoReleaseAll() {
		foreach( PoolTable t in m_tables )
			t.ReleaseAll();
		m_tables.Clear();
		m_prefabToTable.Clear();
		m_instanceToTable.Clear();
		enabled = false;
	}

	void UpdateTables() {
		foreach( PoolTable t in m_tables ) {
			t.Update();
		}
		enabled = false;
	}

	void OnLocationLoaded() {
		// Entries without a prefab are skipped; count is a target total, as PoolTable.Preallocate
		// computes it.
		foreach( var p in Location.Instance.preallocations ) {
			if( p.prefab )
				DoPreallocate( p.prefab, p.count );
		}
	}

	void OnLocationUnloaded() {
		DoReleaseAll();
	}

	void OnLocationOriginChanged( Vector3 offset ) {
		transform.MoveChildren( offset );
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	static void LocalLog( string format, params object[] args ) {
	}

	#endregion

	#region Messages

	/// <summary>
	/// Whichever Pool runs Awake last becomes Instance and also subscribes to the three Location
	/// events.
	/// </summary>
	void Awake() {
		Instance = this;

		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;
	}

	/// <summary>
	/// Runs only on frames after a spawn or despawn re-enabled the component, processes every
	/// table's queue once and switches itself off again.
	/// </summary>
	void Update() {
		foreach( PoolTable t in m_tables ) {
			t.Update();
		}
		enabled = false;
	}

	#endregion
}
