/*
 * Pays coins and spawns an effect whenever Player_Snowball raises fuwaReward, listening only while
 * enabled.
 */
using UnityEngine;

public class Modifier_Fuwa : Modifier_PlayerBase
{
    public int addCoins = 10;
    public GameObject effect;

    protected override void OnEnable()
    {
        base.OnEnable();

        Player_Snowball.fuwaReward += fuwaReward;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Player_Snowball.fuwaReward -= fuwaReward;
    }

    /// <summary>
    /// Coins are always added; the effect spawns at the player's pose only if both exist.
    /// </summary>
    public void fuwaReward()
    {
        Mission.Instance.AddCoins(addCoins);

        Player player = Player.Instance;
        if (player && effect)
        {
            Pool.Spawn(effect, player.transform.position, player.transform.rotation);
        }
    }
}
