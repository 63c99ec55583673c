/*
 * Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject (there is no device and no Java): the start
 * registers a C# object per Java class name (the stand-ins in stubs/Android); calls and fields go to its public
 * members of the same name by reflection. An unregistered class answers default values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal object m_Impl;

		internal AndroidJavaObject(object impl) { m_Impl = impl; }

		public void Dispose() { }

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Convert<T>(Read(fieldName)); }

		object Invoke(string methodName, object[] args)
		{
			if (m_Impl == null)
				return null;
			object[] plain = Array.ConvertAll(args ?? new object[0], a => a is AndroidJavaObject ? ((AndroidJavaObject)a).m_Impl : a);
			Type type = m_Impl as Type ?? m_Impl.GetType();
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
				if (m.Name == methodName && m.GetParameters().Length == plain.Length)
					return m.Invoke(m.IsStatic ? null : m_Impl, plain);
			Debug.LogWarning("AndroidJavaObject: no method " + methodName + " on " + type.Name);
			return null;
		}

		object Read(string fieldName)
		{
			if (m_Impl == null)
				return null;
			Type type = m_Impl as Type ?? m_Impl.GetType();
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
			PropertyInfo p = type.GetProperty(fieldName, flags);
			if (p != null)
				return p.GetValue(p.GetGetMethod().IsStatic ? null : m_Impl);
			FieldInfo f = type.GetField(fieldName, flags);
			return f != null ? f.GetValue(f.IsStatic ? null : m_Impl) : null;
		}

		static T Convert<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
				value = new AndroidJavaObject(value);
			return value is T ? (T)value : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		static readonly Dictionary<string, object> s_Classes = new Dictionary<string, object>();

		/// <summary>Registers the C# stand-in (an object, or a Type for static members) for a Java class name.</summary>
		public static void HostRegister(string javaClassName, object impl) { s_Classes[javaClassName] = impl; }

		public AndroidJavaClass(string className) : base(s_Classes.TryGetValue(className, out object impl) ? impl : null) { }
	}
}
