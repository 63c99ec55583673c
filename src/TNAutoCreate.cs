/*
 * Waits frame by frame while TNManager.isJoiningChannel, then asks TNManager to create the prefab
 * at this object's position and rotation with the persistent flag, and destroys this placeholder
 * object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This script causes the referenced GameObject (usually a prefab) to be loaded over the network and instantiated in all connected clients.
/// </summary>

public class TNAutoCreate : MonoBehaviour
{
	/// <summary>
	/// Prefab object to load and instantiate over the network.
	/// </summary>

	public GameObject prefab;

	/// <summary>
	/// Whether the created objects will be saved on the server and automatically re-created when a new player joins with this class.
	/// </summary>

	public bool persistent = false;

	IEnumerator Start ()
	{
		while (TNManager.isJoiningChannel) yield return null;
		TNManager.Create(prefab, transform.position, transform.rotation, persistent);
		Destroy(gameObject);
	}
}
