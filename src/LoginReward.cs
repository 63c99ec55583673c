/*
 * Inspector-set data for one login reward: id, item, count, icon.
 */
using UnityEngine;

public class LoginReward : MonoBehaviour
{
    public string rewardId;
    public Item item;
    public int rewardCount;
    public string IconName;
}
