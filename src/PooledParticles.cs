/*
 * PoolTable.CreateNew adds this to new instances that contain legacy particle animators. It turns
 * off each animator's autodestruct and records that animator's emitter as one to stop. It also
 * remembers which emitters were emitting at creation, so enabling the object again restarts them.
 * From the third fixed step after each enable, an emitter with no live particles is stopped, and
 * when that emitter is on the root the object goes back to the pool. Disabling the object clears
 * its particles so a reused copy starts empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PooledParticles : MonoBehaviour {

	List<ParticleEmitter> m_emitOnStart = new List<ParticleEmitter>();
	List<ParticleEmitter> m_autoStopEmitters = new List<ParticleEmitter>();

	bool m_despawnOnAutoStop;
	ParticleAnimator[] m_animators;

	int m_updateCount;
	
	public static void Apply( GameObject rootObj, ParticleAnimator[] particleAnimators ) {
		var self = rootObj.AddComponent<PooledParticles>();
		self.m_animators = particleAnimators;

		foreach( var anim in particleAnimators ) {
			var ps = anim.GetComponent<ParticleEmitter>();
			if( !ps )
				continue;
			// Records the emit state at creation, before anything stops it, so OnEnable can
			// restore it.
			if( ps.emit )
				self.m_emitOnStart.Add( ps );
			// Only an autodestructing animator on the root marks the whole object for despawn; one
			// on a child just has its emitter stopped.
			if( anim.autodestruct ) {
				// Disable the object from self-destructing since we want to pool it.
				if( anim.transform == rootObj.transform )
					self.m_despawnOnAutoStop = true;
				anim.autodestruct = false;
				self.m_autoStopEmitters.Add( ps );
			}
		}

		// Disable auto destruction so we can pool the object
		if( rootObj.activeInHierarchy )
			self.ProcessAutodestroy();
	}

	/// <summary>
	/// On each reuse this scans autodestruct again, turns emission back on for the recorded
	/// emitters and restarts the step count.
	/// </summary>
	void OnEnable() {
		if( m_animators != null )
			ProcessAutodestroy();
		foreach( var ps in m_emitOnStart ) {
			ps.emit = true;
		}

		m_updateCount = 0;
	}

	/// <summary>
	/// Runs again on every fixed step, so an autodestruct flag set after Apply is still caught; the
	/// Contains check keeps the list free of duplicates.
	/// </summary>
	void ProcessAutodestroy() {
		foreach( var anim in m_animators ) {
			if( anim.autodestruct && anim.GetComponent<ParticleEmitter>() ) {
				anim.autodestruct = false;
				if( !m_autoStopEmitters.Contains( anim.GetComponent<ParticleEmitter>() ) )
					m_autoStopEmitters.Add( anim.GetComponent<ParticleEmitter>() );
				if( anim.transform == transform )
					m_despawnOnAutoStop = true;
			}
		}
	}
	
	void FixedUpdate() {

		++m_updateCount;
		// Skips the first two fixed steps after each enable, so a zero particle count right after
		// emission restarts is not taken as finished.
		if( m_updateCount < 3 )
			return;

		ProcessAutodestroy();
			
		foreach( var ps in m_autoStopEmitters ) {
			if( ps.particleCount > 0 )
				continue;

			if( ps.emit )
				ps.emit = false;

			// Pool.Despawn deactivates the object at once, so these fixed steps stop after one
			// call.
			if( m_despawnOnAutoStop && ps.transform == transform ) {
				// Return the object to the pool instead of destroying it.
				Pool.Despawn( gameObject );
			}
		}
	}

	public void OnDisable() {
		// Clear out all particles
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>( true );
		foreach( var e in emitters ) {
			e.ClearParticles();
		}
	}
}
