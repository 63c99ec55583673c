/*
 * Stand-in for UnityEngine.Rigidbody, the 3D body (the engine is not here, and this stand-in has no 3D physics):
 * a holder of the values set on it.
 */
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}
}
