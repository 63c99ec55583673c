/*
 * Shared list of flock members that each Boid scans for neighbours; the spawner fills it.
 */
using System.Collections.Generic;

public class BoidGroup
{
  private List<Boid> m_boids = new List<Boid>();

  public List<Boid> Boids
  {
    get { return m_boids; }
  }
}
