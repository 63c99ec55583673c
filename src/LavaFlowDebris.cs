/*
 * Carries one destroyable object at a fixed velocity with a constant spin, setting it burning when
 * created. Update returns false, telling the caller to drop the entry, once the object is inactive
 * or has moved above the top of the camera view, where it is despawned.
 */
using System;
using UnityEngine;

[Serializable]
public class LavaFlowDebris
{
  private ThreatDestroyable m_target;
  private Vector3 m_velocity;
  private float m_spinSpeed;

  public LavaFlowDebris(ThreatDestroyable target, Vector3 velocity, float spinSpeed)
  {
    m_target = target;
    m_velocity = velocity;
    m_spinSpeed = spinSpeed;

    //make sure the target has a fire effect!
    if (target.Actor && target.Actor.Effects)
    {
      target.Actor.Effects.SetBurnAmount(1f);
    }
  }

  public ThreatDestroyable Target
  {
    get { return m_target; }
  }

  public bool Update()
  {
    if (!m_target.gameObject.activeSelf)
    {
      return false;
    }

    Vector3 newPos = m_target.transform.position;
    newPos += m_velocity * Time.deltaTime;
    // A viewport y above 1 means the new position is past the top edge of the camera view.
    Vector3 viewportPos = MainCamera.Instance.GetComponent<Camera>().WorldToViewportPoint(newPos);

    if (viewportPos.y > 1f)
    {
      //despawn
      m_target.Despawn();
      return false;
    }

    // The position is written only while the debris stays tracked.
    m_target.transform.position = newPos;
    m_target.transform.eulerAngles += new Vector3(0, 0, m_spinSpeed * Time.deltaTime);

    return true;
  }
}
