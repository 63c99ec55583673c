/*
 * Stand-in for UnityEngine.Collider, the 3D collider (the engine is not here, and this stand-in has no 3D physics):
 * a holder whose bounds are the world box of its shape; no 3D contacts or trigger messages are made.
 */
namespace UnityEngine
{
	public class Collider : Behaviour
	{
		/// <summary>The world-space box of the shape (a point at the object for the plain base).</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
}
