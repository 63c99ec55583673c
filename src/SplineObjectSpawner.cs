/*
 * Places pooled copies of the configured objects along the attached Spline at random spacing. It
 * spawns them when the component is enabled and removes them when it is disabled. A shuffled bag
 * holds each object as many times as its occurances count. Objects are taken from the front of the
 * bag until it is empty, and then the bag is refilled. Spawned instances are tracked so they can
 * be despawned together. A Despawned handler drops any instance that the pool takes back on its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Spline))]
public class SplineObjectSpawner : MonoBehaviour
{
    /// <summary>
    /// This is the lowest allowed gap, so a zero or negative random range still moves distance
    /// forward and the loop ends.
    /// </summary>
    private const float MinSeparation = 1f;

    public SplineObject[] objects;
    public int previewRandomSeed;
    public FloatRange initialSpawnX;

    private List<SplineObject> m_instances = new List<SplineObject>();

    /// <summary>
    /// Spawn all the objects along the spline.
    /// </summary>
    public void SpawnObjects()
    {
        DespawnObjects();

        if (objects.Length == 0)
        {
            return;
        }

        int totalOccurances = 0;
        foreach (var obj in objects)
        {
            totalOccurances += obj.occurances;
        }

        var currentBag = new List<SplineObject>(totalOccurances);
        PopulateBag(currentBag);
        if (currentBag.Count == 0)
        {
            return;
        }

        var spline = GetComponent<Spline>();

        float distance = 0f;
        float maxDist = spline.Length;
        // For example, if initialSpawnX gives 0.3, the first object is placed at distance 1.
        distance += Mathf.Max(MinSeparation, initialSpawnX.GetRandomValue());
        while (distance <= maxDist)
        {
            Vector3 pos = spline.GetWorldPos(distance);

            Quaternion rot = Quaternion.identity;
            // The object at the front of the bag is the next one to be placed, so its own flag
            // decides the rotation.
            if (currentBag[0].matchSplineRotation)
            {
                // Compute rotation
                Vector3 normal;
                // The normal comes from the point one unit back toward the current point; below
                // distance 1, that back point is clamped to the spline start.
                GeometryUtils.CalculateNormal(spline.GetWorldPos(Mathf.Max(0, distance - 1f)), pos, out normal);

                rot = GeometryUtils.QuaternionFromUp(normal);
            }

            SplineObject obj = null;
			obj = Pool.Spawn<SplineObject>(currentBag[0], pos, rot);
            obj.Despawned += OnInstanceDespawned;
            m_instances.Add(obj);
            currentBag.RemoveAt(0);

            if (currentBag.Count == 0)
            {
                PopulateBag(currentBag);
            }

            // The gap is taken from the object that will be placed next, so each separation
            // belongs to the object placed after it.
            distance += Mathf.Max(MinSeparation, currentBag[0].separation.GetRandomValue());
        }
    }

    public void DespawnObjects()
    {
        foreach (var instance in m_instances)
        {
            // The handler is unsubscribed first so that, if the pool raises Despawned,
            // OnInstanceDespawned cannot remove items from m_instances while this loop is
            // enumerating it.
            instance.Despawned -= OnInstanceDespawned;
            Pool.Despawn<SplineObject>(instance);
        }
        m_instances.Clear();
    }

    private void OnInstanceDespawned(SplineObject instance)
    {
        instance.Despawned -= OnInstanceDespawned;
        m_instances.Remove(instance);
    }

    private void PopulateBag(List<SplineObject> bag)
    {
        foreach (var obj in objects)
        {
            for (int i = 0; i < obj.occurances; ++i)
            {
                bag.Add(obj);
            }
        }

        ListUtils.Shuffle(bag);
    }

    private void OnEnable()
    {
        SpawnObjects();
    }

    private void OnDisable()
    {
        DespawnObjects();
    }
}
