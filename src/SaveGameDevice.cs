using UnityEngine;

using System;
using System.Collections;
using System.Text;

/// <summary>
/// Keeps track of the data associated with a given device user.
/// This object is stored as part of the SaveGame class.
/// All of it's fields are serialised and stored with the SaveGame data.
/// </summary>
public class SaveGameDevice : SaveGameElement<SaveGameDevice>, IEquatable<SaveGameDevice> {
    public string id;           // ID is unique per "device user".
    public int instanceId;      // Instance ID is unique per "device user+device".
    public int coins;
    public int tokens;

    // Identify the owner and the device to which this data belongs.
    public string playerName;
    public string deviceName;
    public string deviceModel;
    public string deviceOS;
    public string deviceStore;

    public SaveGameDevice() {
    }

    // SaveGameElement...
    protected override void CopyFrom(SaveGameDevice other) {
        id = other.id;
        instanceId = other.instanceId;

        coins = other.coins;
        tokens = other.tokens;

        playerName = other.playerName;
        deviceName = other.deviceName;
        deviceModel = other.deviceModel;
        deviceOS = other.deviceOS;
        deviceStore = other.deviceStore;
    }

    /// <summary>
    /// The same device seen in two copies keeps the larger coin and token counts.
    /// </summary>
    protected override bool MergeFrom(SaveGameDevice other) {
        bool result = other.coins > coins || other.tokens > tokens;
        coins = Math.Max(coins, other.coins);
        tokens = Math.Max(tokens, other.tokens);
        return result;
    }

    /// <summary>
    /// Key names here must match those read in Load. Renaming a key leaves older saves loading the
    /// default instead.
    /// </summary>
    protected override void Save(Hashtable data) {
        data["id"] = id;
        data["instance_id"] = instanceId;
        data["coins"] = coins;
        data["tokens"] = tokens;

        data["player_name"] = playerName;
        data["dev_name"] = deviceName;
        data["dev_model"] = deviceModel;
        data["dev_os"] = deviceOS;
        data["dev_store"] = deviceStore;
    }

    protected override void Load(Hashtable data) {
        // A missing key loads as the empty string or 0, so a partial table still produces a usable
        // record.
        id = HashtableUtils.GetString(data, "id", string.Empty);
        instanceId = HashtableUtils.GetInt(data, "instance_id", 0);
        coins = HashtableUtils.GetInt(data, "coins", 0);
        tokens = HashtableUtils.GetInt(data, "tokens", 0);

        playerName = HashtableUtils.GetString(data, "player_name", string.Empty);
        deviceName = HashtableUtils.GetString(data, "dev_name", string.Empty);
        deviceModel = HashtableUtils.GetString(data, "dev_model", string.Empty);
        deviceOS = HashtableUtils.GetString(data, "dev_os", string.Empty);
        deviceStore = HashtableUtils.GetString(data, "dev_store", string.Empty);
    }

    // IEquatable<SaveGameDevice>...
    public bool Equals(SaveGameDevice other) {
        // Identity is the pair of id and instanceId only. Two records for the same device user and
        // device are equal even when their coins, tokens or names differ.
        return id == other.id && instanceId == other.instanceId;
    }

    // System.Object...
    public override bool Equals(object other) {
        // Anything that is not a SaveGameDevice falls back to reference equality.
        if(other is SaveGameDevice) {
            return Equals((SaveGameDevice) other);
        }
        return base.Equals(other);
    }

    public override string ToString() {
        return StringUtils.Concat(id, "-", instanceId.ToString(),
            ": ",
            coins.ToString(), " coins, ",
            tokens.ToString(), " tokens, ",
            playerName, ", ",
            deviceName, ", ",
            deviceModel, ", ",
            deviceOS + ", " + deviceStore
            );
    }
}
