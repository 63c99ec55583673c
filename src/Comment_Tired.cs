/*
 * Calls ShowMessagesAndComplete just before a mount detaches, but only when the mounted player's
 * category equals category, which defaults to penguin.
 */
using UnityEngine;

public class Comment_Tired : Comment {
    public string category = "penguin";

    protected void OnMountWillDetach(Player_Mounted player)
    {
        if (player.category == category)
        {
            ShowMessagesAndComplete();
        }
    }

    void OnEnable()
    {
        Player_Mounted.MountWillDetach += OnMountWillDetach;
    }

    void OnDisable()
    {
        Player_Mounted.MountWillDetach -= OnMountWillDetach;
    }
}
