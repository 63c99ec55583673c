/*
 * A list of elements made from one template object. AddElement clones the template under the list
 * (or reuses a removed one); UpdateElementPositions lays the elements out from the list's origin,
 * each one step further: elementOffset (or spacing downwards when no offset is set) plus the
 * element's own SizeOffset. AccumulatedSizeOffset is the sum of all steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIElementList : MonoBehaviour
{
	/// <summary> The object cloned for each element; kept inactive. </summary>
	public GameObject elementTemplate;
	/// <summary> The step from one element to the next. </summary>
	public Vector2 elementOffset = Vector2.zero;
	/// <summary> The downward step used when elementOffset is zero. </summary>
	public float spacing = 100.0f;
	/// <summary> The most elements the owner shows. </summary>
	public int maxElementCount = int.MaxValue;

	private List<GameObject> m_elements = new List<GameObject>();
	private List<GameObject> m_unused = new List<GameObject>();
	private Vector2 m_accumulatedSizeOffset = Vector2.zero;

	public int ElementCount { get { return m_elements.Count; } }
	public Vector2 AccumulatedSizeOffset { get { return m_accumulatedSizeOffset; } }

	public T AddElement<T>() where T : Component
	{
		GameObject element;
		if (m_unused.Count > 0)
		{
			element = m_unused[m_unused.Count - 1];
			m_unused.RemoveAt(m_unused.Count - 1);
		}
		else
		{
			element = (GameObject)Instantiate(elementTemplate);
			element.name = elementTemplate.name + "_" + (m_elements.Count + m_unused.Count);
			element.transform.parent = transform;
			element.transform.localScale = elementTemplate.transform.localScale;
			element.transform.localRotation = elementTemplate.transform.localRotation;
		}
		element.SetActive(true);
		m_elements.Add(element);
		return element.GetComponent<T>();
	}

	public T GetElementAt<T>(int index) where T : Component
	{
		return m_elements[index].GetComponent<T>();
	}

	public T FindElement<T>(Predicate<T> match) where T : Component
	{
		int index = FindElementIndex<T>(match);
		return index >= 0 ? GetElementAt<T>(index) : null;
	}

	public int FindElementIndex<T>(Predicate<T> match) where T : Component
	{
		for (int i = 0; i < m_elements.Count; ++i)
		{
			if (match(m_elements[i].GetComponent<T>()))
				return i;
		}
		return -1;
	}

	public void ForEachElement<T>(Action<T> action) where T : Component
	{
		foreach (GameObject element in m_elements.ToArray())
		{
			action(element.GetComponent<T>());
		}
	}

	public void RemoveElementAt(int index)
	{
		GameObject element = m_elements[index];
		m_elements.RemoveAt(index);
		element.SetActive(false);
		m_unused.Add(element);
	}

	public bool RemoveElement<T>(Predicate<T> match) where T : Component
	{
		int index = FindElementIndex<T>(match);
		if (index < 0)
			return false;
		RemoveElementAt(index);
		return true;
	}

	/// <summary> Removes every element that matches; returns how many. </summary>
	public int RemoveAllElements<T>(Predicate<T> match) where T : Component
	{
		int count = 0;
		for (int i = m_elements.Count - 1; i >= 0; --i)
		{
			if (match(m_elements[i].GetComponent<T>()))
			{
				RemoveElementAt(i);
				++count;
			}
		}
		return count;
	}

	public void ClearElements()
	{
		for (int i = m_elements.Count - 1; i >= 0; --i)
		{
			RemoveElementAt(i);
		}
		m_accumulatedSizeOffset = Vector2.zero;
	}

	public void SortElements<T>(Comparison<T> comparison) where T : Component
	{
		m_elements.Sort((a, b) => comparison(a.GetComponent<T>(), b.GetComponent<T>()));
	}

	public void UpdateElementPositions()
	{
		Vector2 step = elementOffset != Vector2.zero ? elementOffset : new Vector2(0.0f, -spacing);
		Vector2 cursor = Vector2.zero;
		foreach (GameObject element in m_elements)
		{
			element.transform.localPosition = new Vector3(cursor.x, cursor.y, 0.0f);
			GUIElement_Base elementBase = element.GetComponent<GUIElement_Base>();
			cursor += step + (elementBase ? elementBase.SizeOffset : Vector2.zero);
		}
		m_accumulatedSizeOffset = cursor;
	}

	private void Awake()
	{
		if (elementTemplate)
		{
			elementTemplate.SetActive(false);
		}
	}
}
