/*
 * Erupts once when the object comes within the camera's right edge, pushed further ahead by the
 * player's x velocity times eruptLookaheadTime. An eruption plays the erupt clip, optionally
 * spawns the effect as a child, plays a sound and raises Erupted. Enabling the object again clears
 * the flag and replays the default clip, so it can erupt anew.
 */
using UnityEngine;
using System;

public class Erupt : MonoBehaviour
{
	public Animation eruptAnimation;
	public AnimationClip eruptAnimationClip;
	public GameObject eruptEffect;
	public Sound soundOnErupt;

	public float eruptLookaheadTime = .2f;

	public Action<Erupt> Erupted;

	private bool m_hasErupted = false;

	void OnEnable()
	{	
		m_hasErupted = false;
		ResetAnimation();
	}

	void Start()
	{
		ResetAnimation();
	}

	void ResetAnimation()
	{
		if(eruptAnimation)
		{
			eruptAnimation.Play(eruptAnimation.clip.name);
		}
	}

	void Update()
	{
		if(!m_hasErupted)
		{
			float cameraRightPosX = MainCamera.Instance.GetCameraRightPosX(transform.position.z);
			if(Player.Instance)
			{
				// Example: x velocity 30 with lookahead 0.2 erupts 6 units before the object is on
				// screen.
				cameraRightPosX += Player.Instance.Actor.Velocity.x * eruptLookaheadTime;
			}

			if(transform.position.x <= cameraRightPosX)
			{
                eruptAnimation.Play(eruptAnimationClip.name);

                if (eruptEffect)
                {
	                TransformUtils.Instantiate(eruptEffect, transform, false, true);
                }

                if(soundOnErupt)
                {
                    SoundManager.Instance.PlaySound(soundOnErupt, SoundGroup.World);
                }

                m_hasErupted = true;
                if(Erupted != null)
                {
                    Erupted(this);
                }
			}
		}
	}
}
