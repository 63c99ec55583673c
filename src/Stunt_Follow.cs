/*
 * Scores a player who becomes a leader with followers. The LeaderFollowed event only records the
 * player, and LateUpdate checks that player once per frame, so several events in one frame score
 * only the last leader recorded. A leader whose category matches and who has at least one follower
 * first tries for a makeup variant bonus, and otherwise is scored by follower count.
 */
using UnityEngine;

public class Stunt_Follow : Stunt
{
    [System.Serializable]
    public class MakeupDescriptor
    {
        public string variant = "rudolf";
        public string description = "Rudolf!";
        public int score = 2000;
    }
    
    [System.Serializable]
    public class FollowDescriptor
    {
        public string description = "Dasher!";
        public int score = 500;
    }
    
    [System.Serializable]
    public class LeaderDescriptor
    {
        public MakeupDescriptor [] makeupDescriptors;
        public FollowDescriptor [] followDescriptors;
        
        public string category = "reindeer";
    }
    
    public LeaderDescriptor[] leaderDescriptors;
    
    /// <summary>
    /// Holds the leader awaiting a check; it is cleared after each check and on disable so a stale
    /// player is not scored later.
    /// </summary>
    private Player m_newLeader;

    private void OnLeaderFollowed(Player player)
    {
        m_newLeader = player;
    }
    
    private void CheckLeader(Player player)
    {
        for(int i = 0; i < leaderDescriptors.Length; i++)
        {
            // A matching category with no followers does not stop the loop, which goes on to later
            // descriptors.
            if(player.Category == leaderDescriptors[i].category && player.Followers.Count > 0)
            {
                LeaderDescriptor leader = leaderDescriptors[i];
                
                // Use a makeup descriptor if available
                if(leader.makeupDescriptors.Length > 0)
                {
                    // The makeup component is looked up on the leader's model mesh; without it the
                    // makeup bonus is skipped.
                    ModelMakeup makeup = player.model.Mesh.GetComponent<ModelMakeup>();
                    
                    if(makeup)
                    {
                        for(int j = 0; j < leader.makeupDescriptors.Length; j++)
                        {
                            MakeupDescriptor makeupDescriptor = leader.makeupDescriptors[j];
                            
                            if(makeup.CurrentVariantName == makeupDescriptor.variant)
                            {
                                Manager.AddScore(makeupDescriptor.score, makeupDescriptor.description);
                                
                                // A makeup match replaces the follower score rather than adding to
                                // it.
                                return;
                            }
                        }
                    }
                }
                
                // The follower count picks the descriptor: one follower uses followDescriptors[0]
                // and three use followDescriptors[2]; counts beyond the array score nothing. fc is
                // at least one because of the check above.
                int fc = player.Followers.Count; 
                
                if(fc <= leader.followDescriptors.Length)
                {
                    FollowDescriptor followDescriptor = leader.followDescriptors[fc - 1];
                
                    Manager.AddScore(followDescriptor.score, followDescriptor.description);
                }
                
                // The first descriptor that passes the check ends the search, whether or not
                // points were added.
                return;
            }
        }
    }

    protected override void OnEnable()
    {
        Player.LeaderFollowed += OnLeaderFollowed;
    }
    
    protected override void OnDisable()
    {
        m_newLeader = null;
        
        Player.LeaderFollowed -= OnLeaderFollowed;
    }
    
    void LateUpdate()
    {
        if(m_newLeader)
        {
            CheckLeader(m_newLeader);
            
            m_newLeader = null;
        }
    }
}
