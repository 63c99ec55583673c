/*
 * Reports, through HandleChanged, how many items in the named set have been used out of total. The
 * count is taken only on load and only when an ItemManager instance exists.
 */
using System;

public class OnlineAchievement_UsedItemCount : OnlineAchievement
{
	public String itemSetName;
	public int total = 1;

	public override void DoLoad()
	{
		CheckCount();
	}

	public override void DoUnload()
	{
	}

	protected void CheckCount()
	{
		if( ItemManager.Instance )
		{
			ItemSet set = ItemManager.Instance.GetItemSet( itemSetName );

			int count = 0;
			foreach( Item item in set.itemsList )
			{
				if( item.HasBeenUsed )
				{
					++count;
				}
			}

			HandleChanged( count, total );
		}
	}

	void OnPlayerSpawn( Player player )
	{
		CheckCount();
	}
}
