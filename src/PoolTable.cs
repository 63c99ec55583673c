/*
 * Stores the copies of a single prefab in three lists: objects in use, free objects and a queue of
 * objects waiting to be despawned. Spawn takes the oldest free object or makes a new one. Despawn
 * hides the object at once and queues it. Update, which Pool calls, moves each queued object from
 * in use to free, so an object can be reused only after that update. ReleaseAll destroys
 * everything the table holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class PoolTable {

	/// <summary>
	/// Taken from the prefab at construction and returned by ToString, so it stays the same after
	/// ReleaseAll or SetPrefab.
	/// </summary>
	[SerializeField] string m_name;
	[SerializeField] GameObject m_prefab;
	[SerializeField] List<GameObject> m_inUse = new List<GameObject>();
	[SerializeField] List<GameObject> m_free = new List<GameObject>();
	/// <summary>
	/// Gets the reused objects that Spawn takes from the free list; it is cleared on every Update.
	/// </summary>
	[SerializeField] List<GameObject> m_newObjects = new List<GameObject>();

	/// <summary>
	/// Not serialized: despawned objects wait here and still count in m_inUse until Update runs.
	/// </summary>
	List<GameObject> m_despawnQueue = new List<GameObject>();

	/// Create a pool
	public PoolTable( GameObject prefab ) {
		m_name = prefab.name;
		m_prefab = prefab;
	}

	//--------------------------------------------------------------------------------------------
	#region Accessors

	/// Return the prefab
	public GameObject Prefab { get { return m_prefab; } }

	/// Return the number of objects currently active in the scene (in use)
	public int ActiveCount { get { return m_inUse.Count; } }

	/// Return the number of objects currently free in the pool
	public int FreeCount { get { return m_free.Count; } }

	/// Return the objects in use
	public List<GameObject> ActiveObjects { get { return m_inUse; } }

	#endregion

	//--------------------------------------------------------------------------------------------
	#region Functions

	GameObject CreateNew( Vector3 position, Quaternion rotation, bool startEnabled ) {
		GameObject obj = GameObject.Instantiate( m_prefab, position, rotation ) as GameObject;
		obj.name = m_prefab.name;
		obj.SetActive( startEnabled );
		// Passing true includes inactive children, which matters because preallocated copies start
		// disabled.
		ParticleAnimator[] particles = obj.GetComponentsInChildren<ParticleAnimator>( true );
		if( particles != null && particles.Length > 0 )
			PooledParticles.Apply( obj, particles );
		return obj;
	}

	// Preallocate instances
	public void Preallocate( int count ) {
		// count becomes the number still missing: a target of 10 with 3 in use and 4 free creates
		// 3; a target already reached creates none.
		count -= m_inUse.Count;
		count -= m_free.Count;
		
		for( ; count > 0; --count ) {
			GameObject obj = CreateNew( Vector3.zero, Quaternion.identity, false );
			obj.transform.parent = null;
			obj.hideFlags = HideFlags.HideInHierarchy;
			m_free.Add( obj );
		}
	}

	/// Spawn an object that is currently free or create a new one
	public GameObject Spawn( Vector3 position, Quaternion rotation ) {
		GameObject obj = null;

		// No available instances, create a new one.
		if( m_free.Count == 0 ) {
			// Only reused objects go into m_newObjects; a new copy is added only to m_inUse.
			obj = CreateNew( position, rotation, true );
		} else {
			// Get an available instance.
			obj = m_free[0];
			m_free.RemoveAt( 0 );

			// Reactivate the instance
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive( true );
			// Undoes the HideInHierarchy flag set by Preallocate or Despawn.
			obj.hideFlags = HideFlags.None;
		
			m_newObjects.Add( obj );
		}

		m_inUse.Add( obj );

		return obj;
	}

	/// Process objects queued for despawning
	public void Update() {

		// Process despawning objects on next update.
		while( m_despawnQueue.Count > 0 ) {
			GameObject obj = m_despawnQueue[0];
			m_despawnQueue.RemoveAt( 0 );

			// Objects destroyed while waiting in the queue are dropped here and never reach the
			// free list.
			if( obj == null ) {
				m_inUse.Remove( obj );
				continue;
			}

			// Stop any rigidbody velocity
			Rigidbody rb = obj.GetComponent<Rigidbody>();
			if( rb ) {
				// Clears velocity so a reused object does not keep the motion it had when it was
				// despawned.
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
			}

			m_inUse.Remove( obj );
			m_free.Add( obj );
		}

		m_newObjects.RemoveAll( (m) => { return m == null; } );
		m_newObjects.Clear();

	}

	/// Queue up the object for despawning
	public void Despawn( GameObject obj ) {

		// A second despawn of an object still in the queue, or a null object, is ignored.
		if( m_despawnQueue.Contains( obj ) || obj == null ) {
			return;
		}

		// Send the object a despawn message
		obj.SendMessage( "OnDespawn", SendMessageOptions.DontRequireReceiver );
		
		// Remove parent
		if( obj.transform.parent && obj.transform.parent.gameObject.activeInHierarchy )
			obj.transform.parent = null;
		
		// The object disappears this frame, while its move to the free list waits for the next
		// Update.
		obj.SetActive( false );
		obj.hideFlags = HideFlags.HideInHierarchy;
		
		// Queue it up for despawning on next update.
		m_despawnQueue.Add( obj );

		// Invoke despawning callback
		if( Pool.Despawned != null )
			Pool.Despawned( obj );
	}

	/// Destroy all instances
	public void ReleaseAll() {

		m_prefab = null;

		foreach( var obj in m_inUse ) {
			if( obj ) {
				// In-use objects get OnDespawn before they are destroyed; free ones already got it
				// when they were despawned.
				if( !m_despawnQueue.Contains( obj ) )
					obj.SendMessage( "OnDespawn", SendMessageOptions.DontRequireReceiver );
				GameObject.DestroyImmediate( obj );
			}
		}

		foreach( var obj in m_free ) {
			if( obj ) {
				GameObject.DestroyImmediate( obj );
			}
		}

		m_inUse.Clear();
		m_free.Clear();
		m_newObjects.Clear();
		m_despawnQueue.Clear();
	}

	public void SetPrefab( GameObject newPrefab ) {
		// Changes only what future copies are made from; objects already made are kept.
		if( m_prefab == newPrefab )
			return;
		m_prefab = newPrefab;
	}

	public override string ToString() {
		return m_name;
	}
	
	#endregion
}
