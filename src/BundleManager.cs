/*
 * Keeps track of who uses which content bundles (maps, costumes, previews). A bundle is loaded
 * while something holds a reference to it; everything here ships with the game, so a bundle is
 * ready as soon as it is referenced. Inside a reference scope, bundles that lose their last
 * reference stay loaded until the scope ends, so swapping one user for another does not unload
 * and reload them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundleManager : Singleton<BundleManager>
{
	Dictionary<Bundle, List<object>> m_references = new Dictionary<Bundle, List<object>>();
	List<string> m_openScopes = new List<string>();

	public bool IsLoaded(IList<Bundle> bundles)
	{
		if (bundles == null)
		{
			return true;
		}
		foreach (Bundle bundle in bundles)
		{
			if (bundle != null && !m_references.ContainsKey(bundle))
			{
				return false;
			}
		}
		return true;
	}

	public void AddReference(IList<Bundle> bundles, object owner, bool link = true)
	{
		if (bundles == null)
		{
			return;
		}
		foreach (Bundle bundle in bundles)
		{
			if (bundle == null)
			{
				continue;
			}
			List<object> owners;
			if (!m_references.TryGetValue(bundle, out owners))
			{
				owners = new List<object>();
				m_references[bundle] = owners;
			}
			if (!owners.Contains(owner))
			{
				owners.Add(owner);
			}
		}
	}

	public void RemoveReference(IList<Bundle> bundles, object owner, bool unlink = true)
	{
		if (bundles == null)
		{
			return;
		}
		foreach (Bundle bundle in bundles)
		{
			List<object> owners;
			if (bundle != null && m_references.TryGetValue(bundle, out owners))
			{
				owners.Remove(owner);
			}
		}
		if (m_openScopes.Count == 0)
		{
			UnloadUnreferenced();
		}
	}

	/// <summary>
	/// Makes the bundles' content usable at once (loading them when nothing references them yet).
	/// </summary>
	public void ForceLink(IList<Bundle> bundles)
	{
		if (!IsLoaded(bundles))
		{
			AddReference(bundles, this);
		}
	}

	public void BeginReferenceScope(string name)
	{
		m_openScopes.Add(name);
	}

	public void EndReferenceScope(string name)
	{
		m_openScopes.Remove(name);
		if (m_openScopes.Count == 0)
		{
			UnloadUnreferenced();
		}
	}

	void UnloadUnreferenced()
	{
		List<Bundle> unreferenced = new List<Bundle>();
		foreach (KeyValuePair<Bundle, List<object>> pair in m_references)
		{
			if (pair.Value.Count == 0)
			{
				unreferenced.Add(pair.Key);
			}
		}
		unreferenced.ForEach(b => m_references.Remove(b));
	}
}
