/*
 * The save record of one mission: its local leaderboard, medals, the starting mounts earned, the
 * player's rating (and the one last sent), and the best distance reached.
 */
using System.Collections;
using System.Collections.Generic;

public class SaveGameMission : SaveGameElement<SaveGameMission>
{
	public SaveGameMission()
	{
		Id = string.Empty;
		Leaderboard = new SaveGameLeaderboard();
		Medals = new List<SaveGameMedal>();
		StartingMountsFinalised = new List<string>();
	}

	public SaveGameMission(string id, LeaderboardUnits units, LeaderboardSorting sorting) : this()
	{
		Id = id;
		Leaderboard = new SaveGameLeaderboard(units, sorting);
	}

	public string Id { get; set; }
	public SaveGameLeaderboard Leaderboard { get; private set; }
	public List<SaveGameMedal> Medals { get; private set; }
	public List<string> StartingMountsFinalised { get; private set; }
	public int Rating { get; set; }
	public int SubmittedRating { get; set; }
	public int BestDistance { get; set; }

	public SaveGameMedal GetMedal(string medalId)
	{
		return Medals.Find(m => m.Id == medalId);
	}

	public void SetStartingMountFinalised(string mountId, bool isFinalised)
	{
		StartingMountsFinalised.Remove(mountId);
		if(isFinalised)
		{
			StartingMountsFinalised.Add(mountId);
		}
	}

	protected override void CopyFrom(SaveGameMission other)
	{
		Id = other.Id;
		Leaderboard = other.Leaderboard.Copy();
		Medals = other.Medals.ConvertAll(m => m.Copy());
		StartingMountsFinalised = new List<string>(other.StartingMountsFinalised);
		Rating = other.Rating;
		SubmittedRating = other.SubmittedRating;
		BestDistance = other.BestDistance;
	}

	/// <summary>
	/// Joins leaderboards, medals and earned mounts; the best distance takes the larger value and
	/// a rating is only taken when this copy has none.
	/// </summary>
	protected override bool MergeFrom(SaveGameMission other)
	{
		if(other.Id != Id)
		{
			return false;
		}

		bool result = Leaderboard.Merge(other.Leaderboard);

		foreach(SaveGameMedal otherMedal in other.Medals)
		{
			SaveGameMedal medal = GetMedal(otherMedal.Id);
			if(medal == null)
			{
				Medals.Add(otherMedal.Copy());
				result = true;
			}
			else if(medal.Merge(otherMedal))
			{
				result = true;
			}
		}

		foreach(string mountId in other.StartingMountsFinalised)
		{
			if(!StartingMountsFinalised.Contains(mountId))
			{
				StartingMountsFinalised.Add(mountId);
				result = true;
			}
		}

		if(other.BestDistance > BestDistance)
		{
			BestDistance = other.BestDistance;
			result = true;
		}

		if(Rating == 0 && other.Rating != 0)
		{
			Rating = other.Rating;
			SubmittedRating = other.SubmittedRating;
			result = true;
		}

		return result;
	}

	protected override void Save(Hashtable data)
	{
		data["id"] = Id;
		data["leaderboard"] = Leaderboard.ToHashtable();
		ArrayList medals = new ArrayList();
		Medals.ForEach(m => medals.Add(m.ToHashtable()));
		data["medals"] = medals;
		data["starting_mounts"] = new ArrayList(StartingMountsFinalised);
		data["rating"] = Rating;
		data["rating_submitted"] = SubmittedRating;
		data["best_distance"] = BestDistance;
	}

	protected override void Load(Hashtable data)
	{
		Id = HashtableUtils.GetString(data, "id", string.Empty);

		Leaderboard = new SaveGameLeaderboard();
		if(data.ContainsKey("leaderboard"))
		{
			Leaderboard.FromHashtable(HashtableUtils.GetHashtable(data, "leaderboard"));
		}

		Medals = new List<SaveGameMedal>();
		foreach(Hashtable medalData in HashtableUtils.GetArrayList(data, "medals"))
		{
			SaveGameMedal medal = new SaveGameMedal();
			medal.FromHashtable(medalData);
			Medals.Add(medal);
		}

		StartingMountsFinalised = new List<string>();
		foreach(object mountId in HashtableUtils.GetArrayList(data, "starting_mounts"))
		{
			StartingMountsFinalised.Add(mountId.ToString());
		}

		Rating = HashtableUtils.GetInt(data, "rating", 0);
		SubmittedRating = HashtableUtils.GetInt(data, "rating_submitted", 0);
		BestDistance = HashtableUtils.GetInt(data, "best_distance", 0);
	}
}
