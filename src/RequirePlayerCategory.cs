/*
 * Returns this object to the pool on any frame where a player exists whose category differs from
 * playerCategory.
 */
using UnityEngine;

public class RequirePlayerCategory : MonoBehaviour
{
    public string playerCategory = "sleeping";

    private void Update()
    {
        if (Player.Instance && Player.Instance.category != playerCategory)
        {
            Pool.Despawn(gameObject);
        }
    }
}
