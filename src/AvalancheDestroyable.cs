/*
 * Removes this object once a point at a local offset from it falls inside the threat area: it
 * spawns an optional effect, then despawns or deactivates the object. Destroy can also be called
 * with a player, which raises DestroyedByPlayer.
 */
using UnityEngine;
using System;

public class AvalancheDestroyable : MonoBehaviour
{
	public string category;
	
	public enum DestroyMode
	{
		Despawn = 0,
		Disable
	}
	
	public DestroyMode mode;
	
	public Vector3 offset;
	
	public GameObject destroyEffect;
	
	public static Action<AvalancheDestroyable, Player> DestroyedByPlayer;
	
	public void Destroy(Player player)
	{
		if (destroyEffect) {
			Pool.Spawn(destroyEffect, transform.position, transform.rotation);
		}
		
		switch (mode) {
		case DestroyMode.Despawn:
			Pool.Despawn(gameObject);
			break;
		case DestroyMode.Disable:
			gameObject.SetActive(false);
			break;
		}

		if (player && DestroyedByPlayer != null) {
			DestroyedByPlayer(this, player);
		}
	}
	
	void FixedUpdate()
	{
		// The offset is in local space, so it moves with the object's rotation and scale.
		Vector3 pos = transform.TransformPoint(offset);
		if (Threat.Instance && Threat.Instance.Contains(pos)) {
			Destroy(null);
		}
	}
}
