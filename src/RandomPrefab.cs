/*
 * On enable, with probability chance, spawns one prefab picked uniformly from prefabs through Pool
 * at this transform's pose. On disable it returns that instance to the pool. An empty array spawns
 * nothing.
 */
using UnityEngine;

public class RandomPrefab : MonoBehaviour
{
    public GameObject[] prefabs;

    public float chance = 1.0f;
    private GameObject m_instance;

    private void OnEnable()
    {
        if (prefabs.Length > 0 && Random.value <= chance)
        {
            m_instance = Pool.Spawn(prefabs[Random.Range(0, prefabs.Length)], transform.position, transform.rotation);
        }
    }

    private void OnDisable()
    {
        if (m_instance)
        {
            Pool.Despawn(m_instance);
            m_instance = null;
        }
    }
}
