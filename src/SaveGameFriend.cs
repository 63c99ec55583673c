using System;
using System.Collections;

/// <summary>
/// Represents a friend on this device, from the perspective of the current player.
/// </summary>
public class SaveGameFriend : SaveGameElement<SaveGameFriend>, IEquatable<SaveGameFriend> {
    public string id;

    public SaveGameFriend() {
    }

    // SaveGameElement...
    protected override void CopyFrom(SaveGameFriend other) {
        id = other.id;
    }

    /// <summary>
    /// The other copy's id always wins whenever the two differ, so the result depends on merge
    /// order. Returns true only when the id actually changed.
    /// </summary>
    protected override bool MergeFrom(SaveGameFriend other) {
        bool result = false;

        // Merging is actually the same as copying.
        if(other.id != id) {
            id = other.id;
            result = true;
        }

        return result;
    }

    protected override void Save(Hashtable data) {
        data["id"] = id;
    }

    protected override void Load(Hashtable data) {
        // A missing id loads as the empty string.
        id = HashtableUtils.GetString(data, "id", string.Empty);
    }

    // IEquatable<SaveGameFriend>...
    public bool Equals(SaveGameFriend other) {
        // Friends are equal exactly when their ids are equal.
        return id == other.id;
    }

    // System.Object...
    public override bool Equals(object other) {
        if(other is SaveGameFriend) {
            return Equals((SaveGameFriend) other);
        }

        return base.Equals(other);
    }

    public override string ToString() {
        return id;
    }

}
