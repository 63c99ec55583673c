/*
 * A trigger that reacts to the player: a player whose collider enters it while this component is
 * enabled is handed to OnPlayerTrigger.
 */
using UnityEngine;

public abstract class PlayerTrigger : MonoBehaviour
{
	protected abstract void OnPlayerTrigger(Player player);

	protected virtual void OnEnable()
	{
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (!enabled)
		{
			return;
		}
		Player player = collider.GetComponent<Player>();
		if (player && !player.IsDisabling)
		{
			OnPlayerTrigger(player);
		}
	}
}
