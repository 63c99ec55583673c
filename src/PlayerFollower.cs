/*
 * Keeps its object at the local player's position, so a sound or effect on it travels with the
 * player from state to state.
 */
using UnityEngine;

public class PlayerFollower : MonoBehaviour
{
	private void LateUpdate()
	{
		if (Player.Instance)
		{
			transform.position = Player.Instance.transform.position;
		}
	}
}
