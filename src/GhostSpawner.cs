/*
 * On each hit reported by the linked hazard, spawns a pooled ghost at this object's pose with
 * probability spawnChance and raises the static Spawned event. It is subscribed only while
 * enabled.
 */
using UnityEngine;

public class GhostSpawner : MonoBehaviour
{
  public static System.Action Spawned;

  public Hazard hazard;
  public GhostBehaviour ghostPrefab;
  public float spawnChance = 0.25f;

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
    // Random.value lies in [0,1], so 0.25 spawns on about one hit in four; the damage flag is
    // ignored.
    if (Random.value <= spawnChance)
    {
      if (ghostPrefab)
      {
        Pool.Spawn(ghostPrefab, transform.position, transform.rotation);
        if (Spawned != null)
        {
          Spawned();
        }
      }
    }
  }
}
