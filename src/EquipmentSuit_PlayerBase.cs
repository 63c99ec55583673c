using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// base equipment suit script for player
/// </summary>
public class EquipmentSuit_PlayerBase : EquipMentSuit
{
    // Item name for equip suit check, leave blank to not check for that item
    public string costumeItemName;
    public string scarfItemName;
    public string equipmentItemName;
    public string vehicleItemName;

    // the players the suit bonus is currently applied to
    private HashSet<Player> m_appliedPlayers = new HashSet<Player>();

    protected virtual void ApplyToPlayer(Player player) { }
    protected virtual void RemoveFromPlayer(Player player) { }

    /// <summary>
    /// connect to delegate when this is active
    /// </summary>
    protected override void OnEnable()
    {
        PlayerManager.PlayerAdded += OnPlayerAdded;
        PlayerManager.PlayerRemoved += OnPlayerRemoved;
    }

    /// <summary>
    /// disconnect to delegate when this is disabled
    /// </summary>
    protected override void OnDisable()
    {
        PlayerManager.PlayerAdded -= OnPlayerAdded;
        PlayerManager.PlayerRemoved -= OnPlayerRemoved;
        // The bonus is removed from the current player, but only if it was applied to it.
        if (Player.Instance)
        {
            OnPlayerRemoved(Player.Instance);
        }
    }

	// callback when player exist and check for equip suit is passed
    private void OnPlayerAdded(Player player, Player oldPlayer)
    {
        if (CheckEquipMentSuit())
        {
            ApplyToPlayer(player);
            m_appliedPlayers.Add(player);
        }
    }

	// callback when player is removed
    private void OnPlayerRemoved(Player player)
    {
        if (m_appliedPlayers.Remove(player))
        {
            RemoveFromPlayer(player);
        }
    }

	// function to check for current equiped item against the designed item
    private bool CheckEquipMentSuit()
    {
        // A blank item name always passes. With all four blank, the suit applies to everyone.
        bool costumeValid = true;
        bool scarfValid = true;
        bool equipmentValid = true;
        bool vehicleValid = true;
        //check for costume
        if (!string.IsNullOrEmpty(costumeItemName))
        {
            // Assumes the item set exists and has an equipped item; otherwise this throws.
            costumeValid = ItemManager.Instance.GetItemSet("costume").EquippedItem.name.Equals(costumeItemName);
        }

        //check for Scarf
        if (!string.IsNullOrEmpty(scarfItemName))
        {
            scarfValid = ItemManager.Instance.GetItemSet("scarf").EquippedItem.name.Equals(scarfItemName);
        }

        //check for equipment
        if (!string.IsNullOrEmpty(equipmentItemName))
        {
            equipmentValid = ItemManager.Instance.GetItemSet("equipment").EquippedItem.name.Equals(equipmentItemName);
        }

        //check for vehicle
        if (!string.IsNullOrEmpty(vehicleItemName))
        {
            vehicleValid = ItemManager.Instance.GetItemSet("vehicle").EquippedItem.name.Equals(vehicleItemName);
        }

        if (costumeValid && scarfValid && equipmentValid && vehicleValid)
        {
            return true;
        } 
        else
        {
            return false;
        }
    }
}
