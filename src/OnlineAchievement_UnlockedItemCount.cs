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
			// Each item counts once per matching condition, so an unlocked item with a requirement
			// counts 3 times. Example: 1 coin-only item plus 1 item with a requirement, both
			// unlocked, gives 4.
			foreach( Item item in set.itemsList )
			{
				if( (int)item.CoinCost > 0 || item.requirements.item != null )
				{
					if( item.Unlocked )
					{
						++count;
					}
				}
				if( (int)item.TokenCost > 0 || item.requirements.item != null )
				{
					if( item.Unlocked )
					{
						++count;
					}
				}
				if( (float)item.MoneyCost > 0.0f || item.requirements.item != null )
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
