/*
 * Stand-in for UnityEngine.Collider, the 3D collider (the engine is not here, and this stand-in has no 3D physics):
 * a holder whose bounds are the world box of its shape. The only 3D contact made is the trigger one: each physics
 * step, a trigger whose bounds overlap another live collider's, with a Rigidbody on one of the two objects, sends
 * OnTriggerStay to both objects.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
		static readonly List<Collider> s_Live = new List<Collider>();

		public bool isTrigger;

		/// <summary>The world-space box of the shape (a point at the object for the plain base).</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		protected internal override void HostEnabled() { s_Live.Add(this); }
		protected internal override void HostDisabled() { s_Live.Remove(this); }

		/// <summary>One physics step of the 3D triggers (after the 2D step).</summary>
		internal static void HostStep()
		{
			Collider[] live = s_Live.ToArray();
			for (int i = 0; i < live.Length; i++)
			{
				Collider a = live[i];
				if (!a.isTrigger)
					continue;
				for (int j = 0; j < live.Length; j++)
				{
					Collider b = live[j];
					// A pair of triggers meets once.
					if (j == i || b.isTrigger && j < i || a.gameObject == b.gameObject || !a.isActiveAndEnabled || !b.isActiveAndEnabled)
						continue;
					if ((a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null) && a.bounds.Intersects(b.bounds))
					{
						a.gameObject.SendMessage("OnTriggerStay", b, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerStay", a, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
}
