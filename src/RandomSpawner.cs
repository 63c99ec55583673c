/*
 * When enabled, spawns one item through SpawnManager at this transform, trying items in weighted
 * random order, and despawns that item when disabled. The instance is tracked through
 * Pool.Despawned. If it is despawned elsewhere, the reference is dropped and OnDisable does not
 * despawn it a second time. Nothing spawns without a Mission or when the chance roll fails.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomSpawner : MonoBehaviour
{
    [System.Serializable]
    public class Item
    {
        public SpawnParams spawnParams;
        public int weighting = 1;
    }

    public Item[] items;
    public SpawnManager.SpawnFlags spawnFlags;
    public float chance = 1.0f;

    private List<Item> m_shuffledItems;
    private GameObject m_instance;

    private void OnEnable()
    {
        if (!Mission.Instance)
            return;

        if (Random.value > chance)
            return;

        // Built once: each item appears weighting times. Later edits to items are not picked up,
        // and a weighting of 0 or less excludes the item.
        if (m_shuffledItems == null)
        {
            m_shuffledItems = new List<Item>();
            foreach (Item item in items)
            {
                for (int i = 0; i < item.weighting; ++i)
                    m_shuffledItems.Add(item);
            }
        }
        // Shuffling the expanded list orders items by weight. For example, A weighted 3 and B
        // weighted 1 puts A first with probability 3/4. Items that fail to spawn are skipped in
        // favour of the next.
        ListUtils.Shuffle(m_shuffledItems);

        // Just pick the first item that works
        foreach (Item item in m_shuffledItems)
        {
            if (!item.spawnParams)
                continue;
            m_instance = SpawnManager.GetInstance(SpawnLayer.Game).ManualSpawn(item.spawnParams, transform.position, transform.rotation, spawnFlags);
            if (m_instance)
                break;
        }
        if (m_instance)
            Pool.Despawned += OnPoolDespawned;
    }

    private void OnDisable()
    {
        if (m_instance)
        {
            Pool.Despawned -= OnPoolDespawned;

            Pool.Despawn(m_instance);
            m_instance = null;
        }
    }

    /// <summary>
    /// Clears the reference and unsubscribes when the pool despawns this spawner's instance by
    /// other means.
    /// </summary>
    private void OnPoolDespawned(GameObject obj)
    {
        if (obj == m_instance)
        {
            Pool.Despawned -= OnPoolDespawned;
            m_instance = null;
        }
    }
}
