/*
 * Keeps a set of child particle systems centred on the main camera in X and Y, while leaving their
 * depth unchanged. Around a location origin change, the systems simulate in local space, then
 * switch back to world space once the origin has moved.
 */
using UnityEngine;

/// <summary>
/// Particles which shower the top of the level while it's in a space stage.
/// </summary>
public class SkyParticles : MonoBehaviour
{
	//======================================================================
	// Init
	//======================================================================

	private void LateUpdate()
	{
		Camera cameraRef = MainCamera.Instance.GetComponent<Camera>();

		Vector3 newPosition = transform.position;
		newPosition.x = cameraRef.transform.position.x;
		newPosition.y = cameraRef.transform.position.y;
		transform.position = newPosition;
	}

	private void Awake()
	{
		// Cached once, so particle systems added as children later are not switched by the origin
		// handlers.
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	private void OnEnable()
	{
		Location.PreOriginChanged += PreOriginChanged;
		Location.PostOriginChanged += PostOriginChanged;
	}

	private void OnDisable()
	{
		Location.PreOriginChanged -= PreOriginChanged;
		Location.PostOriginChanged -= PostOriginChanged;
	}

	private void PreOriginChanged()
	{
		// In local space, live particles move with this transform during the origin shift instead
		// of staying at stale world coordinates.
		ListUtils.ForEach(m_particleSystems, s => s.simulationSpace = ParticleSystemSimulationSpace.Local);
	}

	private void PostOriginChanged()
	{
		ListUtils.ForEach(m_particleSystems, s => s.simulationSpace = ParticleSystemSimulationSpace.World);
	}

	//======================================================================
	// Privates
	//======================================================================
	
	private ParticleSystem[] m_particleSystems;
}
