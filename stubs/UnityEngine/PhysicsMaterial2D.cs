/*
 * Stand-in for UnityEngine.PhysicsMaterial2D (the engine is not here): the friction and bounciness a Collider2D
 * hands to its Aether.Physics2D fixtures.
 */
namespace UnityEngine
{
	public sealed class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f;
		public float bounciness;

		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
	}
}
