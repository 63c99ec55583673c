using UnityEngine;

/// <summary>
/// Used to spawn the piece of spaceship that kills the player when hit.
/// </summary>
public class SpaceshipDestroyable : MonoBehaviour
{
	public GameObject root;
	public GameObject effect;

	public void Destroy()
	{
		// The effect is spawned before the root is returned to the pool.
		TransformUtils.Instantiate(effect, transform, false, true);
		
		Pool.Despawn(root);
	}
}
