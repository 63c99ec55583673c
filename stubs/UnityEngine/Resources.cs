/*
 * Stand-in for UnityEngine.Resources (the engine and its asset folders are not here): answers the placeholder
 * asset that the start registered under a path, or null. TextAsset holds a text asset's contents.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A text or binary asset: holds its contents.</summary>
	public class TextAsset : Object
	{
		public string text = "";
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		/// <summary>Registers the asset that Load answers for the path (as under a Resources folder, no extension).</summary>
		public static void HostRegister(string path, Object asset) { s_Assets[path] = asset; }

		public static Object Load(string path) { Object asset; return s_Assets.TryGetValue(path, out asset) ? asset : null; }
		public static T Load<T>(string path) where T : Object
		{
			Object asset = Load(path);
			GameObject go = asset as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) as T : asset as T;
		}
	}
}
