/*
 * Shows the intact state on enable, with the default clip playing and the linked objects hidden.
 * When any 2D collider enters its trigger, it plays the break clip, spawns an optional effect and
 * shows the linked objects.
 */
using UnityEngine;

public class HingeTrigger : MonoBehaviour
{
  public Animation breakAnimation;
  public AnimationClip breakAnimationClip;
  public GameObject breakEffect;
  public GameObject[] linkedObjects;

  private bool m_hasBroken;

  void OnEnable()
  {
    // Also called from Start, which runs after the first OnEnable.
    ResetAnimation();
    foreach (var obj in linkedObjects)
    {
      obj.SetActive(false);
    }
  }

  void Start()
  {
    ResetAnimation();
  }

  private void ResetAnimation()
  {
    if (breakAnimation)
    {
      breakAnimation.Play(breakAnimation.clip.name);
    }
  }

  void OnTriggerEnter2D(Collider2D collider)
  {
    // Runs on every trigger entry, so each entry replays the clip and spawns the effect again.
    breakAnimation.Play(breakAnimationClip.name);
    if (breakEffect)
    {
      TransformUtils.Instantiate(breakEffect, transform, false, true);
    }
    foreach (var obj in linkedObjects)
    {
      obj.SetActive(true);
    }
  }
}
