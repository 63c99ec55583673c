/*
 * Every checkHeightPeriod seconds, measures how far the current player is above the ground at its
 * x position, and calls ShowMessagesAndComplete once that gap reaches requiredHeight.
 */
using UnityEngine;

public class Comment_HeightAboveGround : Comment
{
    [SerializeField]
    public float requiredHeight = 200f;
    [SerializeField]
    public float checkHeightPeriod = 2f;

    void CheckHeight()
    {
        if (Player.Instance)
        {
            float groundHeight = 0;
            PhysicsManager.Instance.GetGroundHeight(Player.Instance.transform.position.x, ref groundHeight);
            float height = Player.Instance.transform.position.y - groundHeight;

            if (height >= requiredHeight)
            {
                ShowMessagesAndComplete();
            }
        }

        // The check reschedules itself every time, even when there is no player, so polling
        // continues until OnDisable cancels it.
        Invoke("CheckHeight", checkHeightPeriod);
    }

    void OnEnable()
    {
        Invoke("CheckHeight", checkHeightPeriod);
    }

    void OnDisable()
    {
        CancelInvoke("CheckHeight");
    }
}
