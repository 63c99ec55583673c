/*
 * Stand-ins for Unity's particle types (the engine is not here, and nothing is drawn): the systems hold whether
 * they play and emit, as the scripts set and read it.
 */
using System;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool enableEmission = true;
		public ParticleSystemSimulationSpace simulationSpace;

		/// <summary>A view of the system's emission switch (setting it on a copy changes the system, as in Unity).</summary>
		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.enableEmission; } set { m_System.enableEmission = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.isPlaying = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.isPlaying = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this }; }
	}

	public class ParticleSystemRenderer : Renderer { }

	/// <summary>The legacy emitter: holds its emit switch.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public void ClearParticles() { }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}
}
