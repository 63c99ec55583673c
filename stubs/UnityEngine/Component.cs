/*
 * Stand-in for UnityEngine.Component and UnityEngine.Behaviour (the engine is not here): a part of a GameObject,
 * forwarding the GameObject's searches and messages; the Host* hooks let built-in stand-ins follow the lifecycle.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Live;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

		/// <summary>Whether the component itself is switched on (Behaviour.enabled; always for the others).</summary>
		internal virtual bool EnabledSelf { get { return true; } }

		/// <summary>Called after AddComponent or Instantiate has attached the component and copied its fields.</summary>
		protected internal virtual void HostAdded() { }
		/// <summary>Called when the component becomes active and enabled (as OnEnable).</summary>
		protected internal virtual void HostEnabled() { }
		/// <summary>Called when the component stops being active and enabled (as OnDisable).</summary>
		protected internal virtual void HostDisabled() { }
		/// <summary>Called when the component is destroyed (as OnDestroy).</summary>
		protected internal virtual void HostDestroyed() { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		internal override bool EnabledSelf { get { return m_Enabled; } }

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_GameObject != null)
					EngineHost.Refresh(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Live; } }
	}
}
