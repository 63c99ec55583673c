/*
 * A point pickup whose collection only raises the static OnCollectPoint event with itself.
 */
using UnityEngine;
using System;

public class Collectable_Point : Collectable
{
    public static Action<Collectable_Point> OnCollectPoint;

    protected override void OnCollect(Player player)
    {
        if(OnCollectPoint != null) {
            OnCollectPoint(this);
        }
    }
}
