/*
 * Holds one medal's id and finalised flag and round-trips them through a Hashtable under the keys
 * "id" and "is_finalised". Merging can only move the flag from false to true.
 */
using UnityEngine;
using System.Collections;

public class SaveGameMedal : SaveGameElement<SaveGameMedal>
{
	public SaveGameMedal()
	{
		Id = string.Empty;
		IsFinalised = false;
	}

    public SaveGameMedal(string id)
	{
		Id = id;
		IsFinalised = false;
	}

    public string Id { get; set; }
	public bool IsFinalised { get; set; }

	protected override void CopyFrom(SaveGameMedal other)
	{
        Id = other.Id;
		IsFinalised = other.IsFinalised;
	}
	
	/// <summary>
	/// Returns false for a different id. Returns true only when the other medal is finalised and
	/// this one was not.
	/// </summary>
	protected override bool MergeFrom(SaveGameMedal other)
	{
        if (other.Id != Id)
        {
            return false;
        }

        bool result = false;
		
		if (other.IsFinalised && !IsFinalised)
		{
			IsFinalised = true;
			result = true;
		}
		
		return result;
	}
	
	protected override void Save(Hashtable data)
	{
        data["id"] = Id;
		data["is_finalised"] = IsFinalised;
	}
	
	protected override void Load(Hashtable data)
	{
		Id = (string)data["id"];
		IsFinalised = (bool)data["is_finalised"];
    }

    public override string ToString()
    {
        string result = "  " + Id;

        if (IsFinalised)
        {
            result += " *";
        }

        return result;
    }
}
