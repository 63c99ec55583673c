/*
 * Stand-ins for Unity's particle types (the engine is not here, and nothing is drawn): the systems hold whether
 * they play and emit, and answer whether particles are still alive from that.
 */
using System;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	/// <summary>
	/// Nothing is simulated: a playing system with emission on has live particles, and they die out startLifetime
	/// seconds (scaled time) after its emission stops.
	/// </summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public ParticleSystemSimulationSpace simulationSpace;
		bool m_Playing, m_Emission = true;
		float m_EmissionEnd = float.NegativeInfinity;

		/// <summary>A view of the system's emission switch (setting it on a copy changes the system, as in Unity).</summary>
		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.enableEmission; } set { m_System.enableEmission = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public bool enableEmission { get { return m_Emission; } set { SetState(m_Playing, value); } }
		public bool isPlaying { get { return m_Playing; } }
		bool Emitting { get { return m_Playing && m_Emission; } }
		public int particleCount { get { return Emitting || Time.time < m_EmissionEnd + startLifetime ? 1 : 0; } }

		void SetState(bool playing, bool emission)
		{
			bool was = Emitting;
			m_Playing = playing;
			m_Emission = emission;
			if (was && !Emitting)
				m_EmissionEnd = Time.time;
		}

		protected internal override void HostEnabled() { if (playOnAwake) SetState(true, m_Emission); }
		protected internal override void HostDisabled()
		{
			SetState(false, m_Emission);
			m_EmissionEnd = float.NegativeInfinity;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.SetState(true, ps.m_Emission); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.SetState(false, ps.m_Emission); }
		public void Clear() { foreach (ParticleSystem ps in Systems(true)) ps.m_EmissionEnd = float.NegativeInfinity; }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this }; }
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale = 2f;
	}

	/// <summary>
	/// The legacy emitter: nothing is simulated; a continuous emitter has live particles while it emits, a one-shot
	/// one from when it starts, and they die out maxEnergy seconds (scaled time) later.
	/// </summary>
	public class ParticleEmitter : Component
	{
		public bool oneShot;
		public float maxEnergy = 3f;
		bool m_Emit = true;
		float m_LastEmission = float.NegativeInfinity;

		public bool emit
		{
			get { return m_Emit; }
			set
			{
				if (value != m_Emit && (value ? oneShot : !oneShot))
					m_LastEmission = Time.time;
				m_Emit = value;
			}
		}
		public int particleCount { get { return (m_Emit && !oneShot) || Time.time < m_LastEmission + maxEnergy ? 1 : 0; } }

		protected internal override void HostEnabled() { if (m_Emit && oneShot) m_LastEmission = Time.time; }
		public void ClearParticles() { m_LastEmission = float.NegativeInfinity; }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}
}
