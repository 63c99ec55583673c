/*
 * A pickup holding a time amount whose collection does nothing in this class.
 */
using UnityEngine;

public class Collectable_Time : Collectable
{
    public int time = 1;

	protected override void OnCollect(Player player)
    {
        
    }
}
