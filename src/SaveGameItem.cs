using System;
using System.Collections;

/// <summary>
/// An individual item save game element.
/// Note: this is actually a flattened version of a bunch of saved misc "item" stats.
/// </summary>
public class SaveGameItem : SaveGameElement<SaveGameItem> {
    /// <summary>
    /// The values are set here so that a new item reads as not viewed, not used and not new, with
    /// no challenge views and a count of 0.
    /// </summary>
    public SaveGameItem() {     // Nb: need public default constructor.
        HasBeenViewed = false;
        ChallengesViewedCount = 0;
        HasBeenUsed = false;
        Count = 0;
        HasBeenNew = false;
    }

    /// <summary>
    /// Flags whether the item has been viewed, when it is first acquired.
    /// </summary>
    public bool HasBeenViewed { get; set; }

    /// <summary>
    /// For items with challenges, number of challenges views.
    /// </summary>
    public int ChallengesViewedCount { get; set; }

    /// <summary>
    /// Flags whether the item has been used.
    /// </summary>
    public bool HasBeenUsed { get; set; }

    /// <summary>
    /// Count of this item.
    /// </summary>
    public int Count { get; set; }
    public bool HasBeenNew { get; set; }

    // SaveGameElement...
    protected override void CopyFrom(SaveGameItem other) {
        HasBeenViewed = other.HasBeenViewed;
        ChallengesViewedCount = other.ChallengesViewedCount;
        HasBeenUsed = other.HasBeenUsed;
        Count = other.Count;
        HasBeenNew = other.HasBeenNew;
    }

    /// <summary>
    /// Flags are only ever raised and never cleared, and the challenge view count takes the larger
    /// of the two. Merging therefore only adds information and repeated merges settle. Returns true
    /// if any field changed.
    /// </summary>
    protected override bool MergeFrom(SaveGameItem other) {
        bool result = false;

        // Merge used flag, HasBeenNew flag, and HasBeenViewed flags
        if(other.HasBeenUsed && !HasBeenUsed) {
            HasBeenUsed = true;
            result = true;
        }
        if(other.HasBeenViewed && !HasBeenViewed) {
            HasBeenViewed = true;
            result = true;
        }
        
        // Merge challenge views
        if(other.ChallengesViewedCount > ChallengesViewedCount) {
            ChallengesViewedCount = other.ChallengesViewedCount;
            result = true;
        }

        // If either has been new - then result has been new
        if (other.HasBeenNew && !HasBeenNew)
        {
            HasBeenNew = true;
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Count is not written, so after a save and load it is 0, the value set by the constructor.
    /// </summary>
    protected override void Save(Hashtable data) {
        data["viewed"] = HasBeenViewed;
        data["chal"] = ChallengesViewedCount;
        data["used"] = HasBeenUsed;
        data["new"] = HasBeenNew;
    }

    /// <summary>
    /// Missing keys load as false or 0, matching the constructor defaults.
    /// </summary>
    protected override void Load(Hashtable data) {
        HasBeenViewed = HashtableUtils.GetBool(data, "viewed", false);
        ChallengesViewedCount = HashtableUtils.GetInt(data, "chal", 0);
        HasBeenUsed = HashtableUtils.GetBool(data, "used", false);
        HasBeenNew = HashtableUtils.GetBool(data, "new", false);
    }

    public override string ToString() {
        string result = string.Empty;

        if(Count > 0) {
            result += string.Format("count: {0} ", Count);
        }
        if(!HasBeenViewed) {
            result += "[new] ";
        }
        if(ChallengesViewedCount > 0) {
            result += string.Format("({0}) ", ChallengesViewedCount);
        }
        if(HasBeenUsed) {
            result += " <used>";
        }
        if(HasBeenNew) {
            result += "[HasBeenNew] ";
        }
        return result;
    }


}
