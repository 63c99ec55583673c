/*
 * Calls ShowMessagesAndComplete when a leader of the configured category is followed and its
 * follower count lies between minFollowers and maxFollowers inclusive; with the defaults of 0 and
 * 1, a leader with zero or one follower qualifies.
 */
using UnityEngine;

public class Comment_Follow : Comment {
    [SerializeField] public int minFollowers = 0;
    [SerializeField] public string category = "reindeer";
    [SerializeField] public int maxFollowers = 1;
    
    protected void OnFollow(Player leader)
    {
        if (leader.Category == category 
            && leader.Followers.Count <= maxFollowers
            && leader.Followers.Count >= minFollowers)
        {
            ShowMessagesAndComplete();
        }
    }

    private void OnEnable()
    {
        Player.LeaderFollowed += OnFollow;
    }

    private void OnDisable()
    {
        Player.LeaderFollowed -= OnFollow;
    }
}
