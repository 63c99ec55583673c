/*
 * Marks the node on the player's model where a backpack (the magnet) is carried; the node enabled
 * last is Instance.
 */
using UnityEngine;

public class BackpackNode : MonoBehaviour
{
	public static BackpackNode Instance;

	private void OnEnable()
	{
		Instance = this;
	}

	private void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
