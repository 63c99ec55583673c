using System;

public class OnlineAchievement_UnlockedItemCount : OnlineAchievement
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
			// An unlocked item counts once if it has any cost type or a requirement. Example: 1
			// coin-only item plus 1 item with a requirement, both unlocked, gives 2.
			foreach( Item item in set.itemsList )
			{
				if( (int)item.CoinCost > 0 || item.requirements.item != null )
				{
					if( item.Unlocked )
					{
						++count;
					}
				}
				else if( (int)item.TokenCost > 0 || item.requirements.item != null )
				{
					if( item.Unlocked )
					{
						++count;
					}
				}
				else if( (float)item.MoneyCost > 0.0f || item.requirements.item != null )
				{
					if( item.Unlocked )
					{
						++count;
					}
				}
			}

			// Progress is reported on every load even when the count is unchanged.
			HandleChanged( count, total );
		}
	}
}
