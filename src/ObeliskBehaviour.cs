/*
 * Tracks whether an obelisk placed by a rival's powerup hits the local player or is passed, and
 * reports that result once through the owner's speech. OnEnable hooks the sibling Hazard, Erupt
 * and PowerupOwner components and resets both flags. A hit arrives through the Hazard callback,
 * while passing is detected in FixedUpdate by comparing x positions with the local player.
 * Whichever comes first sets its flag, sends speech and hides the floating owner label; the other
 * path is then ignored because both check both flags. The label is rebuilt whenever the owner UID
 * changes to a non-zero player found on the blackboard.
 */
using UnityEngine;

public class ObeliskBehaviour : MonoBehaviour
{
    public GameObject ownerLabelAttachPoint;

    public string iconName = "gui_powerup_obelisk";
    public string powerupPrefabName = "Powerup_Obelisk";

    /// <summary>
    /// Distance in world units the player must be past the obelisk's x before it counts as cleared;
    /// with the default 8, an obelisk at x = 100 is cleared once the player reaches x = 108.
    /// </summary>
    public float clearedDistance = 8.0f;
    public Vector3 ownerLabelOffset = Vector3.zero;
    //-------------
    private Hazard          m_hazard;
    private Erupt           m_erupt;
    private PowerupOwner    m_powerupOwner;

    private GUIWorldSpaceLabel m_ownerLabel;

    /// <summary>
    /// Hit and cleared are exclusive outcomes: each is only set while both are false, so speech is
    /// sent at most once per enable.
    /// </summary>
    private bool    m_isHit;
    private bool    m_isCleared;


    //---------
    // protected
    //---------
    protected void OnEnable()
    {
        m_hazard = GetComponent<Hazard>();
        if(m_hazard)
        {
            m_hazard.OnHitCallback += OnHit;
        }

        m_erupt = GetComponent<Erupt>();
        if(m_erupt)
        {
            m_erupt.Erupted += OnErupt;
        }

        m_powerupOwner = GetComponent<PowerupOwner>();
        if(m_powerupOwner != null)
        {
            m_powerupOwner.OwnerPlayerUIDChanged += OnOwnerPlayerChanged;
        }

        // Reset on every enable so a re-enabled obelisk can report again.
        m_isHit     = false;
        m_isCleared = false;
    }

    //---------
    // protected
    //---------
    protected void FixedUpdate()
    {
        if(!m_isHit && !m_isCleared && Player.Instance)
        {
            if(transform.position.x <= (Player.Instance.transform.position.x - clearedDistance))
            {
                SendSpeech(false);
                m_isCleared = true;
                HideOwnerLabel();
            }
        }
    }

    //---------
    // protected
    //---------
    protected void OnDisable()
    {
        if(m_hazard)
        {
            m_hazard.OnHitCallback -= OnHit;
        }
        if(m_erupt)
        {
            m_erupt.Erupted -= OnErupt;
        }
        if(m_powerupOwner != null)
        {
            m_powerupOwner.OwnerPlayerUIDChanged -= OnOwnerPlayerChanged;
        }
        // Unhooking and hiding the label here stops a disabled obelisk from reacting to its
        // components' events or leaving a label on screen.
        HideOwnerLabel();
    }

    //---------
    // private
    //---------
    private void OnHit(bool wasDamageDone)
    {
        if(!m_isHit && !m_isCleared && Player.Instance)
        {
            SendSpeech(wasDamageDone);
            m_isHit = true;
            HideOwnerLabel();
        }
    }

    //---------
    // private
    //---------
    private void OnErupt(Erupt erupt)
    {

    }

    //---------
    // private
    //---------
    private void HideOwnerLabel()
    {
        if(m_ownerLabel)
        {
            m_ownerLabel.HideLabel();
            m_ownerLabel = null;
        }
    }

    //---------
    // private
    //---------
    private void OnOwnerPlayerChanged()
    {
        // Any earlier label is hidden first so an owner change never leaves two labels; an owner
        // UID of 0 means no owner and leaves no label.
        HideOwnerLabel();

        if(m_powerupOwner != null && m_powerupOwner.OwnerPlayerUID != 0)
        {
            ClientBlackboard blackboard = Singleton<NetClient>.Instance.ClientBlackboard;
            BlackboardPlayer player     = blackboard.FindPlayerByUID(m_powerupOwner.OwnerPlayerUID);
            if(player != null)
            {
                m_ownerLabel = GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().AddLabel(player.GetAvatarIconName(), player.displayName, iconName, ownerLabelAttachPoint, ownerLabelOffset);
            }
        }
    }

    //---------
    // private
    //---------
    private void SendSpeech(bool isHit)
    {
        if(m_hazard && m_powerupOwner != null)
        {
            if(m_powerupOwner.OwnerPlayerUID != 0)
            {
                Powerup powerup = PowerupManager.Instance.FindPowerup(powerupPrefabName);
                if(powerup)
                {
                    // True picks the owner's hit line; false, which covers being passed or a hit
                    // with no damage done, picks the denied line.
                    SpeechBag speechBag = (isHit == true) ? powerup.speechOnHit : powerup.speechOnDenied;
                    if(speechBag)
                    {
                        speechBag.Speak(m_powerupOwner.OwnerPlayerUID);
                    }
                }
            }
        }
    }
}
