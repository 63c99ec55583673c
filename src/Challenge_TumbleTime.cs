/*
 * Accumulates time each frame while Player.Instance is a Player_Tumble that is tumbling; other
 * frames neither add time nor reset it.
 */
using UnityEngine;
public class Challenge_TumbleTime : Challenge_Time
{
    protected override void Update()
    {
        base.Update();
        Player_Tumble player_Tumble = Player.Instance as Player_Tumble;
        if ((bool)player_Tumble && player_Tumble.IsTumbling)
        {
            Increment(Time.deltaTime);
        }
    }
}
