/*
 * On enable, damages the local player even through invulnerability and attaches the effect prefab
 * to them; nothing happens when there is no local player.
 */
using UnityEngine;

public class Powerup_Slap : Powerup
{	
    public GameObject effect;

    //-------------
    void OnEnable()
    {
        if(Player.Instance)
        {
            Player.Instance.TakeDamage(Player.DamageFlags.IgnoreInvulnerability);
            TransformUtils.Instantiate(effect, Player.Instance.transform, false);
        }
    }

    //-------------
    void OnDestroy()
    {
    }

    //---------
    // private
    //---------
    void Update()
    {
    }
}
