/*
 * Carries a joining player's name and avatar as a Hashtable keyed player_name and avatar_name;
 * NetServer fills one from the JSON extra data of a connection negotiation.
 */
using System.Collections;

public class NetNegotiationData
{
	public string PlayerName { get; set; }
	public string AvatarName { get; set; }

	public void Reset()
	{
		PlayerName = string.Empty;
		AvatarName = string.Empty;
	}

	public Hashtable ToHashtable()
	{
		Hashtable data = new Hashtable();
		data["player_name"] = PlayerName;
		data["avatar_name"] = AvatarName;
		return data;
	}

	public void FromHashtable(Hashtable data)
	{
		Reset();
		PlayerName = HashtableUtils.GetString(data, "player_name", string.Empty);
		AvatarName = HashtableUtils.GetString(data, "avatar_name", string.Empty);
	}
}
