/*
 * A login reward that grants tokens or coins in the amount of rewardCount, or grants any other
 * rewardId as one item; ability and describe are extra inspector fields.
 */
using UnityEngine;

public class ThirtyReward : LoginReward
{

    #region ThrityReward
        [Header("ThirtyReward")] 
        public string ability;
        public string describe;
    #endregion

	public void OnReward ()
    {
		// Only the exact ids "token" and "coins" use rewardCount; every other id grants a single
		// item.
		if(rewardId.Equals("token"))
        {
			SaveGameManager.AddTokens(rewardCount,string.Empty);
		}
        else if(rewardId.Equals("coins"))
        {
			SaveGameManager.AddCoins(rewardCount,string.Empty);
		}
        else
        {
			SaveGameManager.AddRewardItem(rewardId,1,string.Empty);
		}
	}
}
