/*
 * Shows one LoginReward as an "X"-prefixed count and an icon, using the item's icon when IconName
 * is empty; finish turns on the success mark.
 */
using UnityEngine;

public class SevenReward: LoginReward
{
    [Header("SevenReward")]
    public UISprite spriteReward;
    public UISprite spriteSuccess;
    public UILabel countLabel;
    
    public void init()
    {
        
        countLabel.text = "X" +  System.Convert.ToString(rewardCount);
        spriteReward.spriteName = string.IsNullOrEmpty(IconName)?item.IconName:IconName;
    }

    public void finish()
    {
        spriteSuccess.gameObject.SetActive(true);
    }

    

}
