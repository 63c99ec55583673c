/*
 * A fixed-size pool of component instances cloned from one prefab under a parent. Spawn activates
 * a free instance (cloning one, and running the init callback on it, the first time) and appends
 * it to the active list; Despawn deactivates it and returns it to the pool. The list itself holds
 * the active instances in spawn order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolList<T> : List<T> where T : Component
{
	private T m_prefab;
	private Transform m_parent;
	private int m_maxCount;
	private Action<T> m_init;
	private List<T> m_free = new List<T>();

	public PoolList(T prefab, Transform parent, int maxCount, Action<T> init = null)
	{
		m_prefab = prefab;
		m_parent = parent;
		m_maxCount = maxCount;
		m_init = init;
	}

	public bool IsFull { get { return Count >= m_maxCount; } }

	/// <summary> An active instance, or null when all are in use. </summary>
	public T Spawn()
	{
		if (IsFull)
			return null;

		T instance;
		if (m_free.Count > 0)
		{
			instance = m_free[m_free.Count - 1];
			m_free.RemoveAt(m_free.Count - 1);
		}
		else
		{
			instance = (T)UnityEngine.Object.Instantiate(m_prefab);
			instance.transform.parent = m_parent;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = m_prefab.transform.localScale;
			if (m_init != null)
				m_init(instance);
		}
		instance.gameObject.SetActive(true);
		Add(instance);
		return instance;
	}

	public void Despawn(T instance)
	{
		if (Remove(instance))
		{
			instance.gameObject.SetActive(false);
			m_free.Add(instance);
		}
	}

	public void DespawnAll()
	{
		while (Count > 0)
		{
			Despawn(this[Count - 1]);
		}
	}
}
