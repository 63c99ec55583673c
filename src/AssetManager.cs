/*
 * Loads assets by resource path for code that needs one only for a moment (a pocket mount's
 * player reference) and counts the loads, so an asset is released when its last user unloads it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetManager
{
	static Dictionary<Object, int> s_loadCounts = new Dictionary<Object, int>();

	/// <summary>
	/// Null when nothing is at the path; that is only reported when the asset is not optional.
	/// </summary>
	public static T LoadAsset<T>(string path, bool optional = false) where T : Object
	{
		T asset = Resources.Load<T>(path);
		if (!asset && !optional)
		{
			Debug.LogWarning("AssetManager: no " + typeof(T).Name + " at " + path);
		}
		if (asset)
		{
			int count;
			s_loadCounts.TryGetValue(asset, out count);
			s_loadCounts[asset] = count + 1;
		}
		return asset;
	}

	public static void UnloadAsset<T>(T asset) where T : Object
	{
		int count;
		if (asset && s_loadCounts.TryGetValue(asset, out count))
		{
			if (count > 1)
			{
				s_loadCounts[asset] = count - 1;
			}
			else
			{
				s_loadCounts.Remove(asset);
			}
		}
	}
}
