/*
 * Stand-in for UnityEngine.BoxCollider (the engine is not here): a 3D box holder, centre and size in the object's
 * space; its bounds are the world box around it.
 */
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
				Vector3 h = size * 0.5f;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}
	}
}
