/*
 * Moves one flock member each frame by adding up steering nudges and then capping speed, applying
 * drag and facing along the velocity. The nudges are separation, alignment and cohesion from
 * nearby members of its group, plus a pull toward a carrot point. Neighbours come from the shared
 * BoidGroup list, and each boid reads the others' Velocity while they are updating in the same
 * frame, so results depend on update order. The group and carrot point are set from outside; with
 * no group, only the carrot pull acts.
 */
using UnityEngine;

public class Boid : MonoBehaviour
{
  public Animation anim;

  private BoidGroup m_group;
  private Vector3 m_carrotPosition;

  public float maxSpeed = 10f;
  public float flockingRadius = 10f;
  public float alignmentStrength = 10f;
  public float cohesionStrength = 10f;
  public float separationRadius = 1f;
  public float separationStrength = 10f;
  public float carrotRadius = 50f;
  public float carrotStrength = 10f;
  public float influenceStrength = 100f;
  public float drag = 0.01f;

  private Vector3 m_velocity;
  private Vector3 m_lastVec;

  public BoidGroup Group
  {
    get { return m_group; }
    set { m_group = value; }
  }

  public Vector3 CarrotPosition
  {
    get { return m_carrotPosition; }
    set { m_carrotPosition = value; }
  }

  public Vector3 Position
  {
    get { return transform.position; }
    set { transform.position = value; }
  }

  public Vector3 Velocity
  {
    get { return m_velocity; }
  }

  void OnEnable()
  {
    m_velocity = Vector3.zero;
    m_lastVec = Vector3.zero;

    // Starts the default clip at a random normalized time, so boids do not flap in step.
    anim[anim.clip.name].normalizedTime = Random.Range(0f, 1f);
  }

  void Update()
  {
    Vector3 newInfluence = Vector3.zero;
    Vector3 myPosition = transform.position;

    if (m_group != null)
    {
      Vector3 totalVelocity = Vector3.zero;
      Vector3 totalPosition = Vector3.zero;
      int numNeighbors = 0;
      // Squared distances are compared so boids outside the radius cost no square root.
      float radiusSqr = flockingRadius * flockingRadius;
      foreach (Boid boid in m_group.Boids)
      {
        // Skipping itself avoids a zero-length delta, which would divide by zero below.
        if (boid == this)
          continue;

        Vector3 deltaPosition = boid.Position - myPosition;
        float distSqr = deltaPosition.sqrMagnitude;
        if (distSqr < radiusSqr)
        {
          float dist = Mathf.Sqrt(distSqr);
          Vector3 dirAway = deltaPosition * (1f / dist);

          //separation:
          if (dist < separationRadius)
          {
            // t falls from 1 at contact to 0 at the radius, so with t*t the push is strongest when
            // closest; at half the radius it is a quarter of separationStrength.
            float t = 1f - dist / separationRadius;
            newInfluence -= dirAway * (separationStrength * t * t * Time.deltaTime);
          }

          //alignment/cohession
          numNeighbors++;
          totalPosition += boid.Position;
          totalVelocity += boid.Velocity;
        }
      }

      //alignment
      if (numNeighbors > 0)
      {
        // The average neighbour velocity itself is added, scaled by alignmentStrength and frame
        // time, not its difference from this boid's own velocity.
        totalVelocity *= 1f / numNeighbors;
        newInfluence += totalVelocity * (alignmentStrength * Time.deltaTime);
      }

      //cohession
      if (numNeighbors > 0)
      {
        totalPosition *= 1f / numNeighbors;
        // Only the direction to the neighbours' centroid is used, so the cohesion pull does not
        // grow with distance.
        Vector3 center = (totalPosition - myPosition).normalized;
        newInfluence += center * (cohesionStrength * Time.deltaTime);
      }
    }

    Vector3 deltaCarrot = m_carrotPosition - myPosition;
    float carrotDist = deltaCarrot.magnitude;
    if (carrotDist > 0f)
    {
      deltaCarrot *= 1f / carrotDist;
      // The pull ramps linearly up to carrotRadius: with radius 50, a carrot 25 away pulls at half
      // carrotStrength, and 50 or more away at full strength.
      float carrotT = Mathf.Min(1f, carrotDist / carrotRadius);
      newInfluence += deltaCarrot * (carrotStrength * carrotT * Time.deltaTime);
    }

    m_velocity += newInfluence;
    float speed = m_velocity.magnitude;
    if (speed > maxSpeed)
    {
      // Rescales to exactly maxSpeed while keeping the direction.
      m_velocity *= (maxSpeed / speed);
    }

    // Drag is applied once per Update and is not scaled by deltaTime, so 0.01 removes 1% of
    // velocity each frame.
    m_velocity *= 1f - drag;

    Vector3 delta = m_velocity * Time.deltaTime;

    transform.position += delta;

    transform.rotation = Quaternion.LookRotation(m_velocity.normalized);

    // Keeps this frame's steering for the yellow gizmo, which is drawn scaled by 100 because
    // per-frame influence is small.
    m_lastVec = newInfluence;
  }

  void OnDrawGizmos()
  {
    Gizmos.color = Color.yellow;
    Gizmos.DrawLine(transform.position, transform.position + (m_lastVec * 100));
    Gizmos.color = Color.red;
    Gizmos.DrawLine(transform.position, transform.position + (m_velocity * 1));
    if (carrotStrength > 0)
    {
      Gizmos.color = new Color(1, 0.5f, 0, 1);
      Gizmos.DrawLine(transform.position, m_carrotPosition);
    }
  }
}
