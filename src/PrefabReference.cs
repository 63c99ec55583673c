/*
 * A placeholder in a UI hierarchy for a shared prefab: the prefab is cloned under this object the
 * first time it is asked for, and the clone is answered from then on.
 */
using UnityEngine;

public class PrefabReference : MonoBehaviour
{
	public GameObject prefab;

	private GameObject m_instance;

	/// <summary> The clone of the prefab under this object. </summary>
	public GameObject Instance
	{
		get
		{
			if (!m_instance && prefab)
			{
				m_instance = (GameObject)Instantiate(prefab);
				m_instance.name = prefab.name;
				m_instance.transform.parent = transform;
				m_instance.transform.localPosition = Vector3.zero;
				m_instance.transform.localRotation = Quaternion.identity;
				m_instance.transform.localScale = prefab.transform.localScale;
				m_instance.SetActive(true);
			}
			return m_instance;
		}
	}

	public T GetInstance<T>() where T : Component
	{
		GameObject instance = Instance;
		return instance ? instance.GetComponent<T>() : null;
	}
}
