/*
 * Keeps the current location's powerup list and relays powerup pickups and uses between the local
 * client and the network blackboard. The list is filled on Location.Loaded and cleared on
 * Unloaded, and FindPowerup looks powerups up by GameObject name in it. When the local player uses
 * one, ClientUsePowerup picks a target UID, writes it to the blackboard, plays the use sound and
 * raises ClientPowerupUsed. An ApplyPowerup message creates a copy of the named powerup under this
 * object and passes the message's integer to OnPowerupApplied as the owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupManager : Singleton<PowerupManager>
{
    /// <summary>
    /// Raised after every local use with the chosen target UID, which is 0 for powerups without a
    /// single target.
    /// </summary>
    public System.Action<int, Powerup> ClientPowerupUsed;

    private List<Powerup> m_powerupList;
    //--------
    public List<Powerup> PowerupList
    {
        // When no location is loaded this returns a new empty list rather than null, so anything
        // added to it is lost.
        get { return m_powerupList != null ? m_powerupList : new List<Powerup>(); } // helps in Json sims when m_powerupList is NULL
    }

    //-----
    // called in JSON sims
    //-------------
    public void ClientPickUpPowerup(Powerup Powerup)
    {
        if(Mission.Instance.IsMultiplayer)
        {
            Singleton<NetClient>.Instance.ClientBlackboard.SetPowerupPickedUp(Powerup);
        }
    }

    //-----
    // called in JSON sims
    //-------------
    public void ClientUsePowerup(Powerup powerup)
    {
        ClientBlackboard blackboard = Singleton<NetClient>.Instance.ClientBlackboard;
        int              targetUid  = 0;
        // Target kind decides who is hit: SingleOther uses the player picked in the points GUI,
        // Leader asks the blackboard for the leader excluding the local player, and any other kind
        // sends 0.
        switch(powerup.target)
        {
            case PowerupTarget.SingleOther:
            {
                GUIPiece_GameNetPoints gamePieceNetPoints = GUIPiece.Get<GUIPiece_GameNetPoints>();
                targetUid = gamePieceNetPoints.PowerupTargetPlayerUID;
                if(targetUid == 0)
                {
                    //----Fallback to a random player just in case
                    targetUid = blackboard.GetRandomPlayerUID(blackboard.GetLocalPlayer().uid);
                }
                // The GUI pick is cleared after each use, so the next SingleOther use needs a
                // fresh pick or falls back to a random player.
                gamePieceNetPoints.PowerupTargetPlayerUID = 0;
            }
            break;

            case PowerupTarget.Leader:
            {
                targetUid = blackboard.GetLeaderUID(blackboard.GetLocalPlayer().uid);
            }
            break;

            default:
            {
                targetUid = 0;
            }
            break;
        }

        // The blackboard is told before any local effects or listeners run.
        blackboard.SetPowerupUsed(targetUid);

        powerup.OnPowerupUsed();

        if(ClientPowerupUsed != null)
        {
            ClientPowerupUsed(targetUid, powerup);
        }
    }

    //-------------
    public Powerup FindPowerup(string name)
    {
        // Matches on GameObject name and returns null when no location is loaded or nothing
        // matches.
        return m_powerupList != null ? m_powerupList.Find(p => p.name == name) : null;
    }

    //---------
    // private
    //---------
    private void OnClientBlackboardMessage(BlackboardMessage message)
    {
        switch(message.type)
        {
            case BlackboardMessageType.ApplyPowerup:
            {
                 Powerup powerup = FindPowerup(message.dataString);
                 if(powerup)
                 {
                     // A fresh copy is made for every message, so several applied powerups of one
                     // kind can be alive at once; the subclasses' static ref counts rely on this.
                     Powerup instance = TransformUtils.Instantiate(powerup, transform);
                     instance.OnPowerupApplied(message.dataInt);
                 }
            }
            break;
        }
    }

    //------
    // private
    //-------------
    private void OnLocationLoaded()
    {
        m_powerupList = Location.Instance.spawnSettings.powerups;
    }

    //------
    // private
    //-------------
    private void OnLocationUnloaded()
    {
        m_powerupList = null;
    }
        
    //-------------
    protected override void Awake()
    {
        base.Awake();

        // Location events are hooked in Awake, while the NetClient message event is hooked in
        // Start.
        Location.Loaded    += OnLocationLoaded;
        Location.Unloaded += OnLocationUnloaded;
    }

    //-------------
    private void Start()
    {
        Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessage;
    }

    //-------------
    private void Update()
    {
        if(Singleton<NetClient>.Instance.IsConnected)
        {
        }
    }
}
