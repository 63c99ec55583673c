/*
 * Plays voice lines for gameplay events. Each VOEvent maps to a set of sounds and a chance, and a
 * random sound from the set plays on this component's audio source, on another VOSource's source,
 * or through SoundManager in the UI group. Interrupting events replace whatever voice is playing,
 * one-shot events layer over it, and all other events play only when the source is idle. Awake
 * creates the audio source on a child object only when default settings are assigned, and OnEnable
 * and OnDisable touch the SFX stop event only when that source exists.
 */
using System;
using UnityEngine;

[AddComponentMenu("Audio/VOSource")]
public class VOSource : MonoBehaviour
{
    [Serializable]
    public class VOEventData
    {
        public Sound[] sounds;
        /// <summary>
        /// Probability checked against Random.value; for example 0.25 lets about one event in four
        /// through, and 1 always plays.
        /// </summary>
        public float chance = 1.0f;
    }

    // Maps a VO event to a set of sounds that can be pulled from randomly
    [Serializable]
    public class VOEventMap
    {
        public VOEventData select;
        public VOEventData initial;

        public VOEventData chatter;
        public VOEventData attachmentChatter;
        public VOEventData titleChatter;

        public VOEventData collide;

        public VOEventData ignite;
        public VOEventData attachmentIgnite;

        public VOEventData jump;
        public VOEventData land;
        public VOEventData badLand;

        public VOEventData attach;
        public VOEventData detach;
        public VOEventData mount;
        public VOEventData dismountWarning;
        public VOEventData autoDismount;
        public VOEventData addAttachment;

        public VOEventData tumbleTap;
        public VOEventData tumbleRecover;

        public VOEventData piledrive;
        public VOEventData piledriveTap;
        public VOEventData piledriveRecover;

        public VOEventData burn;

        public VOEventData knockOver;

        /// <summary>
        /// Returns the field for the event, or null for an event with no case here, which the
        /// callers treat as having no VO.
        /// </summary>
        public VOEventData GetVOEventData(VOEvent ev)
        {
            switch (ev)
            {
                case VOEvent.Select: return select;
                case VOEvent.Initial: return initial;

                case VOEvent.Chatter: return chatter;
                case VOEvent.AttachmentChatter: return attachmentChatter;
                case VOEvent.TitleChatter: return titleChatter;

                case VOEvent.Collide: return collide;

                case VOEvent.Ignite: return ignite;
                case VOEvent.AttachmentIgnite: return attachmentIgnite;

                case VOEvent.Jump: return jump;
                case VOEvent.Land: return land;
                case VOEvent.BadLand: return badLand;

                case VOEvent.Attach: return attach;
                case VOEvent.Detach: return detach;
                case VOEvent.Mount: return mount;
                case VOEvent.DismountWarning: return dismountWarning;
                case VOEvent.AutoDismount: return autoDismount;
                case VOEvent.AddAttachment: return addAttachment;

                case VOEvent.TumbleTap: return tumbleTap;
                case VOEvent.TumbleRecover: return tumbleRecover;

                case VOEvent.Piledrive: return piledrive;
                case VOEvent.PiledriveTap: return piledriveTap;
                case VOEvent.PiledriveRecover: return piledriveRecover;

                case VOEvent.Burn: return burn;

                case VOEvent.KnockOver: return knockOver;

            }

            return null;
        }
    }

    public AudioSourceSettings defaultAudioSourceSettings;
    
    public VOEventMap voEvents;

    private AudioSource m_audio;

    /// <summary>
    /// When a target is given, the line plays on the target's audio source, while the interrupt and
    /// one-shot rules still come from this event.
    /// </summary>
    public void HandleVOEvent(VOEvent ev, VOSource target = null)
    {
        VOEventData voEvent = voEvents.GetVOEventData(ev);
        if (voEvent == null || voEvent.sounds == null || voEvent.sounds.Length == 0)
        {
            return;
        }

        // Example: chance 0.3 with Random.value 0.5 skips the line, while Random.value 0.2 plays
        // it.
        if (UnityEngine.Random.value > voEvent.chance)
        {
            return;
        }

        if (target != null)
        {
            if (voEvent.sounds != null)
            {
                target.PlayVO(voEvent.sounds, IsInterruptingVO(ev), IsOneShotVO(ev));
            }
        }
        else
        {
            if (voEvent.sounds != null)
            {
                PlayVO(voEvent.sounds, IsInterruptingVO(ev), IsOneShotVO(ev));
            }
        }
    }

    /// <summary>
    /// Plays through SoundManager in the UI group rather than on this component's source. Unlike
    /// HandleVOEvent, it skips the chance roll by default.
    /// </summary>
    public void HandleVOEvent2D(VOEvent ev, bool ignoreChance = true)
    {
        VOEventData voEvent = voEvents.GetVOEventData(ev);
        if (voEvent == null || voEvent.sounds == null || voEvent.sounds.Length == 0)
        {
            return;
        }

        if (!ignoreChance && (UnityEngine.Random.value > voEvent.chance))
        {
            return;
        }

        if (voEvent.sounds != null)
        {
            Sound sound = voEvent.sounds[UnityEngine.Random.Range(0, voEvent.sounds.Length)];
            SoundManager.Instance.PlaySound(sound, SoundGroup.UI);
        }
    }

    /// <summary>
    /// Uses the same emptiness test as the handlers but ignores chance, so true does not mean a
    /// call will play.
    /// </summary>
    public bool HasVO(VOEvent ev)
    {
        VOEventData voEvent = voEvents.GetVOEventData(ev);
        return (voEvent != null && voEvent.sounds != null && voEvent.sounds.Length > 0);
    }

    /// <summary>
    /// Events not listed here play only when the source is idle, as PlayVO shows.
    /// </summary>
    public bool IsInterruptingVO(VOEvent ev)
    {
        switch (ev)
        {
            // Events that should interrupt current VO from being played
            case VOEvent.BadLand:
            case VOEvent.Attach:
            case VOEvent.Detach:
            case VOEvent.Mount:
            case VOEvent.DismountWarning:
            case VOEvent.TumbleRecover:
            case VOEvent.Piledrive:
            case VOEvent.PiledriveRecover:
            case VOEvent.Burn:
            case VOEvent.KnockOver:
            case VOEvent.Collide:
                return true;
        }

        return false;
    }

    /// <summary>
    /// For these events PlayVO ignores the interrupt flag entirely.
    /// </summary>
    public bool IsOneShotVO(VOEvent ev)
    {
        switch (ev)
        {
            // Events that just play a random sound each time the hit threshold is exceeded
            case VOEvent.TumbleTap:
            case VOEvent.PiledriveTap:
                return true;
        }

        return false;
    }

    /// <summary>
    /// A non-one-shot line replaces the source's clip and so cuts off the current line, which is
    /// why it waits for silence unless interrupting. A one-shot line goes through PlayOneShot and
    /// overlaps whatever is playing without changing the clip.
    /// </summary>
    public void PlayVO(Sound[] sounds, bool interruptExistingVO, bool playOneShot)
    {
        if (sounds.Length > 0 && m_audio)
        {
            if (!playOneShot)
            {
                if (interruptExistingVO || !m_audio.isPlaying)
                {
                    m_audio.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)].clip;
					// Forces a single play of the line whatever looping the source was set up
					// with.
					m_audio.loop = false;
                    m_audio.Play();
                }
            }
            else
            {
                m_audio.PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)].clip);
            }
        }
    }

    /// <summary>
    /// Same as the one-shot branch of PlayVO, with no interrupt rule applied.
    /// </summary>
    public void PlayOneShotVO(Sound[] sounds)
    {
        if (sounds.Length > 0)
        {
            m_audio.PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)].clip);
        }
    }

    /// <summary>
    /// Re-applies settings to the source created in Awake, changing it in place.
    /// </summary>
    public void UpdateAudioSourceSettings(AudioSourceSettings settings)
    {
        settings.ApplySettings(m_audio);
    }

    void OnStopSFX()
    {
        m_audio.Stop();
    }

    void Awake()
    {
        if (!defaultAudioSourceSettings)
        {
            return;
        }

        GameObject go = new GameObject("VOSource");
        // Parented under this transform so the new object moves with this one.
        go.transform.parent = this.transform;
        go.transform.localPosition = Vector3.zero;

        if (defaultAudioSourceSettings)
        {
            m_audio = defaultAudioSourceSettings.CreateSource(go);
        }
    }

    protected void OnEnable()
    {
        // Subscribes only when a source was created, so OnStopSFX always has a source to stop.
        if (m_audio)
        {
            SoundManager.StopSFX += OnStopSFX;
        }
    }

    protected void OnDisable()
    {
        if (m_audio)
        {
            m_audio.Stop();
            // Cleared so the source does not start by itself when its object becomes active again.
            m_audio.playOnAwake = false;

            SoundManager.StopSFX -= OnStopSFX;
        }
    }
}
