/*
 * Base component for a powerup. It carries the target kind, display data, use sound and speech
 * bags. On the user's side OnPowerupUsed plays the use sound; on the victim's side
 * OnPowerupApplied records who sent it, and subclasses override it after calling the base.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
{
    public PowerupTarget    target;

    public string displayName = string.Empty;
    public string iconName    = string.Empty;

    public Sound    soundOnUse;
    public SpeechBag speechOnApply;
    public SpeechBag speechOnHit;
    public SpeechBag speechOnDenied;

    //-------------
    private int m_ownerPlayerUID;

    //--------
    public int OwnerPlayerUID
    {
        get { return m_ownerPlayerUID; }
    }

    //-------------
    public virtual void OnPowerupUsed()
    {
        if(soundOnUse)
        {
            SoundManager.Instance.PlaySound(soundOnUse, SoundGroup.UI);
        }
    }

    //------
    // used by client who has been attacked by powerup
    //-------------
    public virtual void OnPowerupApplied(int ownerPlayer)
    {
        // Records the sender; subclasses read it through OwnerPlayerUID, which stays 0 until this
        // runs.
        m_ownerPlayerUID = ownerPlayer;
    }

}
