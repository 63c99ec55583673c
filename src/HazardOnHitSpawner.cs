/*
 * Spawns a pooled prefab at this object's pose with probability spawnChance whenever the linked
 * hazard reports a hit, listening only while enabled.
 */
using UnityEngine;

public class HazardOnHitSpawner : MonoBehaviour
{
  public Hazard hazard;
  public GameObject spawnPrefab;
  public float spawnChance = 1f;

  private void OnEnable()
  {
    if (hazard)
      hazard.OnHitCallback += OnHitHazard;
  }

  private void OnDisable()
  {
    if (hazard)
      hazard.OnHitCallback -= OnHitHazard;
  }

  private void OnHitHazard(bool wasDamageDone)
  {
    // Random.value lies in [0,1], so the default of 1 spawns on every hit.
    if (Random.value <= spawnChance)
    {
      if (spawnPrefab)
      {
        Pool.Spawn(spawnPrefab, transform.position, transform.rotation);
      }
    }
  }
}
