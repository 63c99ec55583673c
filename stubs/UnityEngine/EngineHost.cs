/*
 * Stand-in for the Unity engine's player loop and object lifecycle (the engine is not here): the start and the
 * tests call Init once and RunFrame per frame. Script messages (Awake, Update, ...) are found by reflection,
 * Instantiate clones a hierarchy with the fields Unity would serialize, and Destroy waits for the frame's end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Seconds per frame of RunFrame.</summary>
		public static float FrameTime = 1f / 30f;
		/// <summary>Set by Application.Quit: the start ends its loop.</summary>
		public static bool QuitRequested;

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_PendingDestroys = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags k_Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Sets the data folder (Application.persistentDataPath, the device id's file), loads PlayerPrefs from it and resets Time and Input.</summary>
		public static void Init(string dataPath)
		{
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			Application.OpenedURLs.Clear();
			SystemInfo.s_DeviceId = null;
			PlayerPrefs.HostLoad(Path.Combine(dataPath, "PlayerPrefs.txt"));
			Time.HostReset();
			Input.HostReset();
			QuitRequested = false;
		}

		/// <summary>One frame: input, fixed steps, Start, Update, coroutines, Invoke timers, LateUpdate, end of frame, destroys.</summary>
		public static void RunFrame()
		{
			Time.HostBeginFrame(FrameTime);
			Input.HostLatch();
			RunStarts();
			while (Time.HostBeginFixedStep())
			{
				ForEachLive("FixedUpdate");
				Physics2D.HostStep(Time.fixedDeltaTime);
				Collider.HostStep();
				Coroutines.Resume(Coroutines.Phase.FixedUpdate);
				Time.HostEndFixedStep();
			}
			RunStarts();
			ForEachLive("Update");
			Coroutines.Resume(Coroutines.Phase.Update);
			Coroutines.RunInvokes();
			ForEachLive("LateUpdate");
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			RunDestroys();
		}

		/// <summary>Destroys every object now (for tests).</summary>
		public static void ResetScene()
		{
			foreach (GameObject go in AllGameObjects())
				if (go && go.transform.m_Parent == null)
					DestroyNow(go);
			s_PendingDestroys.Clear();
			s_TimedDestroys.Clear();
			Coroutines.Clear();
			// Static events no longer call the destroyed scene's objects, nor the static methods of its scripts
			// (GUIScreen_Rating's, added by MissionManager at each boot): the next scene's would hear twice.
			foreach (Type type in typeof(EngineHost).Assembly.GetTypes())
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.ContainsGenericParameters && !field.IsLiteral && !field.IsInitOnly && field.GetValue(null) != null)
						field.SetValue(null, Delegate.Combine(Array.FindAll(((Delegate)field.GetValue(null)).GetInvocationList(), d => d.Target is Object ? (Object)d.Target : d.Target != null || !typeof(Object).IsAssignableFrom(d.Method.DeclaringType))));
		}

		internal static void Register(GameObject go) { s_GameObjects.Add(go); }
		internal static GameObject[] AllGameObjects() { return s_GameObjects.FindAll(go => !go.m_Destroyed).ToArray(); }

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
				{
					mb.m_Started = true;
					IEnumerator routine = Message(mb, "Start") as IEnumerator;
					if (routine != null)
						Coroutines.Start(mb, routine, null);
				}
		}

		static void ForEachLive(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
					Message(mb, message);
		}

		// ---- lifecycle ----

		internal static void Added(Component c)
		{
			FillDefaults(c, c.GetType(), 0);
			c.HostAdded();
			if (c is MonoBehaviour)
				s_Behaviours.Add((MonoBehaviour)c);
			Refresh(c);
		}

		/// <summary>Runs Awake, OnEnable or OnDisable as the component's object activation and enabled state now ask.</summary>
		internal static void Refresh(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null)
				return;
			GameObject go = c.m_GameObject;
			if (!go.activeInHierarchy)
			{
				SetLive(c, false);
				if (c is MonoBehaviour)
					Coroutines.Stop((MonoBehaviour)c, r => true);
				return;
			}
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Message(c, "Awake");
				if (c.m_Destroyed || !go.activeInHierarchy)
					return;
			}
			SetLive(c, c.EnabledSelf);
		}

		static void SetLive(Component c, bool live)
		{
			if (c.m_Live == live)
				return;
			c.m_Live = live;
			if (live)
			{
				c.HostEnabled();
				Message(c, "OnEnable");
			}
			else
			{
				Message(c, "OnDisable");
				c.HostDisabled();
			}
		}

		internal static void RefreshActive(GameObject go)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.m_Components.ToArray())
					Refresh(c);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (delay > 0f)
				s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			else if (!obj.m_DestroyPending)
			{
				obj.m_DestroyPending = true;
				s_PendingDestroys.Add(obj);
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> timed in s_TimedDestroys.ToArray())
				if (Time.time >= timed.Value)
				{
					s_TimedDestroys.Remove(timed);
					DestroyLater(timed.Key, 0f);
				}
			while (s_PendingDestroys.Count > 0)
			{
				Object[] batch = s_PendingDestroys.ToArray();
				s_PendingDestroys.Clear();
				foreach (Object obj in batch)
					DestroyNow(obj);
			}
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<Transform> all = new List<Transform>(go.transform.SelfAndDescendants());
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.m_Components.ToArray())
						SetLive(c, false);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.m_Components.ToArray())
						DestroyComponent(c);
					t.gameObject.m_Destroyed = true;
				}
				if (go.transform.m_Parent != null)
					go.transform.m_Parent.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
			}
			else if (component is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (component != null)
			{
				SetLive(component, false);
				DestroyComponent(component);
				component.m_GameObject.m_Components.Remove(component);
			}
			else
				obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c.m_Awoken)
				Message(c, "OnDestroy");
			c.HostDestroyed();
			c.m_Destroyed = true;
			if (c is MonoBehaviour)
			{
				Coroutines.Stop((MonoBehaviour)c, r => true);
				Coroutines.CancelInvoke((MonoBehaviour)c, null);
			}
		}

		// ---- messages ----

		/// <summary>The method of that name on the type or its bases (private ones too) taking no argument or one that accepts argType.</summary>
		static MethodInfo FindMethod(Type type, string name, Type argType)
		{
			(Type, string, Type) key = (type, name, argType);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
				return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(k_Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null)
						none = m;
					else if (ps.Length == 1 && one == null && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
						one = m;
				}
			found = argType == null ? none ?? one : one ?? none;
			s_Methods[key] = found;
			return found;
		}

		static object Invoke(object target, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Sends a lifecycle message (no argument) to a script; the result (Start may be a coroutine) is returned.</summary>
		static object Message(Component c, string name)
		{
			if (!(c is MonoBehaviour))
				return null;
			MethodInfo m = FindMethod(c.GetType(), name, null);
			return m != null && m.GetParameters().Length == 0 ? Invoke(c, m, null) : null;
		}

		/// <summary>Calls a method by name on an object (for Invoke, StartCoroutine(string) and ScriptableObject messages).</summary>
		internal static object Call(object target, string name, object arg, bool logMissing)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg != null ? arg.GetType() : null);
			if (m == null)
			{
				if (logMissing)
					Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
				return null;
			}
			return Invoke(target, m, arg);
		}

		/// <summary>SendMessage to every script on an active object; true when one had the method.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed)
					continue;
				MethodInfo m = FindMethod(c.GetType(), name, arg != null ? arg.GetType() : null);
				if (m == null)
					continue;
				received = true;
				Invoke(c, m, arg);
			}
			return received;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (source == null)
			{
				Object copy = (Object)Create(original.GetType());
				CopyFields(original, copy, original.GetType(), map, 0);
				FillDefaults(copy, copy.GetType(), 0);
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Call(copy, "Awake", null, false);
					Call(copy, "OnEnable", null, false);
				}
				return copy;
			}
			GameObject root = CloneTree(source, map);
			root.m_Name = source.m_Name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
					FillDefaults(pair.Value, pair.Value.GetType(), 0);
					if (pair.Key is Behaviour)
						((Behaviour)pair.Value).m_Enabled = ((Behaviour)pair.Key).m_Enabled;
				}
			Transform rt = root.transform, st = source.transform;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation.Value;
			}
			else if (parent == null || worldSpace)
			{
				rt.position = st.position;
				rt.rotation = st.rotation;
			}
			foreach (Transform t in rt.SelfAndDescendants())
				foreach (Component c in t.gameObject.m_Components.ToArray())
					if (!(c is Transform))
					{
						c.HostAdded();
						if (c is MonoBehaviour)
							s_Behaviours.Add((MonoBehaviour)c);
					}
			RefreshActive(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.m_Name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in source.m_Components)
				if (!(c is Transform) && !c.m_Destroyed)
				{
					Component copy = (Component)Create(c.GetType());
					go.Attach(copy);
					map[c] = copy;
				}
			foreach (Transform child in st.m_Children)
			{
				Transform ct = CloneTree(child.gameObject, map).transform;
				ct.m_Parent = t;
				t.m_Children.Add(ct);
			}
			return go;
		}

		static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		/// <summary>
		/// The fields Unity would serialize: for the game's types the public or [SerializeField] ones of serializable
		/// types; for the engine stand-in's own types (namespace UnityEngine) every field but delegates. Never
		/// [NonSerialized] or readonly ones.
		/// </summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_SerializedFields.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(k_Declared))
					if (!f.IsInitOnly && !f.IsNotSerialized && (engine ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerializable(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
						list.Add(f);
			}
			fields = list.ToArray();
			s_SerializedFields[type] = fields;
			return fields;
		}

		static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t.IsAbstract)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System"))
				return false;
			return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0 || IsEngineType(t);
		}

		/// <summary>
		/// As Unity's serializer leaves a script: null serialized strings become empty, null arrays and lists empty
		/// ones, null [Serializable] class fields new instances (filled the same way, to Unity's depth limit).
		/// </summary>
		static void FillDefaults(object obj, Type type, int depth)
		{
			if (depth > 7 || IsEngineType(type))
				return;
			foreach (FieldInfo f in SerializedFields(type))
			{
				Type t = f.FieldType;
				if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
					continue;
				object value = f.GetValue(obj);
				if (value == null)
				{
					value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Create(t);
					f.SetValue(obj, value);
				}
				if (!(value is string) && !(value is IList))
					FillDefaults(value, t, depth + 1);
			}
		}

		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && IsEngineType(t)))
				return value;
			if (depth > 7)
				return t.IsValueType ? value : null;
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (value is IDictionary)
			{
				IDictionary copy = (IDictionary)Create(t);
				foreach (DictionaryEntry entry in (IDictionary)value)
					copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
				return copy;
			}
			if (!IsSerializable(t))
				return value;
			object clone = Create(t);
			CopyFields(value, clone, t, map, depth + 1);
			return clone;
		}
	}
}
