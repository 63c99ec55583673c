/*
 * On enable, when a player exists, it replaces any current Threat with a new one spawned from the
 * prefab, placed startDistance along x from the player and snapped to ground height.
 */
using UnityEngine;

public class Modifier_Threat : Modifier
{
	public Threat prefab;

	public float startDistance = -200f;

	protected override void OnEnable()
	{
		if (!Player.Instance)
		{
			return;
		}
		if ((bool)Threat.Instance)
		{
			Object.Destroy(Threat.Instance.gameObject);
		}
		Vector3 position = new Vector3(Player.Instance.transform.position.x + startDistance, 0f, 0f);
		// Only y is updated, through the ref argument; x stays at the player's x plus
		// startDistance.
		Singleton<PhysicsManager>.Instance.GetGroundHeight(position.x, ref position.y);
		Threat threat = Object.Instantiate(prefab, position, Quaternion.identity);
		// The new threat is parented under the GameManager's transform.
		threat.transform.parent = GameManager.Instance.transform;
	}

	protected override void OnDisable()
	{
	}
}
