using System;
using System.Collections.Generic;

public class OnlineAchievement_PurchasedMissionCount : OnlineAchievement
{
	public int purchasedCount = 1;

	public override void DoLoad()
	{
		// Checked immediately as well as on later purchases and save synchronisation.
		CheckCount();

		SaveGameManager.ItemBought += OnItemBought;
		SaveGameManager.Synchronised += OnSaveGameSynchronised;
	}

	public override void DoUnload()
	{
		SaveGameManager.ItemBought -= OnItemBought;
		SaveGameManager.Synchronised -= OnSaveGameSynchronised;
	}

	void OnItemBought( String itemName, int coinCost )
	{
		CheckCount();
	}

	void OnSaveGameSynchronised()
	{
		CheckCount();
	}

	protected void CheckCount()
	{
		// Guards on ItemManager but then reads MissionManager.
		if( ItemManager.Instance )
		{
			List<Mission> missions = MissionManager.Instance.mainMissions;
			int count = 0;
			// A mission counts once if it has any cost type: coin, token or money. An unlocked
			// mission with coin and money costs adds 1.
			foreach( Mission mission in missions )
			{
				if( (int)mission.CoinCost > 0 && mission.Unlocked )
				{
					++count;
				}
				else if( (int)mission.TokenCost > 0 && mission.Unlocked )
				{
					++count;
				}
				else if( (float)mission.MoneyCost > 0.0f && mission.Unlocked )
				{
					++count;
				}
			}

			if( count >= purchasedCount )
			{
				HandleUnlocked();
			}
		}
	}
}
