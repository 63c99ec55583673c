/*
 * Stand-in for UnityEngine.ForceMode2D (the engine is not here): how Rigidbody2D.AddForce applies a force.
 */
namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}
}
