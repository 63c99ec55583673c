/*
 * Stand-in for UnityEngine.GameObject (the engine is not here): a named, layered, tagged node holding a Transform
 * and components; activation and AddComponent run the Unity lifecycle through EngineHost.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			EngineHost.Register(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			EngineHost.RefreshActive(this);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			EngineHost.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}
		public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); Collect(typeof(T), results, false, false); }

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, l, true, includeInactive);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(typeof(T), results, true, includeInactive); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.gameObject.activeInHierarchy)
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null)
						return c;
				}
			return null;
		}
		/// <summary>Adds the components of the type on this object (and its children, depth first) to the list.</summary>
		internal void Collect<T>(Type type, List<T> into, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					into.Add((T)(object)c);
			if (children)
				foreach (Transform child in m_Transform.m_Children)
					child.gameObject.Collect(type, into, true, includeInactive);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>An active object by name, or by a "/"-separated path (a leading "/" anchors it at a root).</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (go.m_Name != path[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.m_Transform.m_Parent != null))
					continue;
				Transform t = path.Length == 1 ? go.m_Transform : go.m_Transform.Find(string.Join("/", path, 1, path.Length - 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}
	}
}
