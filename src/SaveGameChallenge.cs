using System.Collections;

/// <summary>
/// An individual challenge save game element.
/// </summary>
public class SaveGameChallenge : SaveGameElement<SaveGameChallenge> {
    public int value = 0;
    public bool isFinalised = false;
    public bool isNew = true;

    public SaveGameChallenge() {
    }

    // SaveGameElement...
    protected override void CopyFrom(SaveGameChallenge other) {
        value = other.value;
        isNew = other.isNew;
        isFinalised = other.isFinalised;
    }

    /// <summary>
    /// Each field only moves one way (value up, isNew to false, isFinalised to true), so merging
    /// two copies in either order gives the same result. Returns true only if something changed.
    /// </summary>
    protected override bool MergeFrom(SaveGameChallenge other) {
        bool result = false;

        // Always take the highest value.
        if(other.value > value) {
            value = other.value;
            result = true;
        }

        // If either has been viewed, then flag as not new.
        if (!other.isNew && isNew) {
            isNew = false;
            result = true;
        }

        // If either is completed, flag as completed.
        if (other.isFinalised && !isFinalised) {
            isFinalised = true;
            result = true;
        }

        return result;
    }

    protected override void Save(Hashtable data) {
        data["value"] = value;
        data["is_new"] = isNew;
        data["is_finalised"] = isFinalised;
    }

    protected override void Load(Hashtable data) {
        // NOTE var = (int)data["key"] does NOT work! Cast to double first
        value = (int)(double)data["value"];
        isNew = (bool)data["is_new"];
        isFinalised = (bool)data["is_finalised"];
    }

    /// <summary>
    /// For example, value 5 that is unseen and finalised prints "5 (new) *".
    /// </summary>
    public override string ToString() {
        string str = value.ToString();
        if(isNew) {
            str += " (new)";
        }
        if(isFinalised) {
            str += " *";
        }
        return str;
    }
}
