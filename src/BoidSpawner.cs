/*
 * Awake instantiates count boids under this object, all sharing one BoidGroup. Each OnEnable moves
 * them into a random cube near the camera's right edge at a random depth and gives them one shared
 * carrot point. Unity runs Awake before the first OnEnable, so the group exists when OnEnable uses
 * it.
 */
using UnityEngine;

public class BoidSpawner : MonoBehaviour
{
  public Boid prefab;
  public int count = 1;
  public float spawnRadius = 10f;
  public FloatRange spawnDepth;
  public FloatRange spawnTargetOffsetX;

  private BoidGroup m_group;

  void Awake()
  {
    m_group = new BoidGroup();

    Vector3 spawnPos = transform.position;

    for (int i = 0; i < count; ++i)
    {
      Boid boid = GameObject.Instantiate(prefab, spawnPos, Quaternion.identity);
      boid.transform.parent = transform;
      boid.Group = m_group;
      m_group.Boids.Add(boid);
    }
  }

  void OnEnable()
  {
    Vector3 spawnPos = transform.position;
    spawnPos.z += spawnDepth.GetRandomValue();

    //centered on camera
    spawnPos.x = MainCamera.Instance.GetCameraRightPosX(spawnPos.z);

    // Pushes the spawn centre past the camera's right edge by the spawn radius plus the prefab's
    // separation radius, so the scatter cube sits beyond it.
    spawnPos.x += spawnRadius + prefab.separationRadius;

    // One offset is drawn per enable, so every boid shares the same carrot point.
    Vector3 posOffset = new Vector3(spawnTargetOffsetX.GetRandomValue(), 0, 0);

    foreach (Boid boid in m_group.Boids)
    {
      boid.Position = spawnPos + new Vector3(
        Random.Range(-spawnRadius, spawnRadius),
        Random.Range(-spawnRadius, spawnRadius),
        Random.Range(-spawnRadius, spawnRadius));
      boid.CarrotPosition = spawnPos + posOffset;
    }
  }

  void OnDrawGizmos()
  {
    if (!Application.isPlaying)
    {
      Gizmos.color = Color.yellow;
      Gizmos.DrawSphere(transform.position + (Vector3.forward * spawnDepth.min), spawnRadius);
    }
  }
}
