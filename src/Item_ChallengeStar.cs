/*
 * A shop product that skips a challenge: buying it completes the first unfinished challenge the
 * current mission offers, so its stars can be collected.
 */
using System.Collections.Generic;

public class Item_ChallengeStar : Item_Product
{
	public override void OnPurchase(string transactionId)
	{
		base.OnPurchase(transactionId);

		if(Mission.Instance)
		{
			List<Challenge> offered = Mission.Instance.GenerateChallengeList();
			Challenge challenge = offered.Find(c => !c.IsComplete);
			if(challenge != null)
			{
				challenge.ForceComplete();
			}
		}
	}
}
