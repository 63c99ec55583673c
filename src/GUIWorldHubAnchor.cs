/*
 * Marks where the world hub sits in a location; the 3D title stays shown during a run while one
 * exists. The last one enabled is the instance.
 */
using UnityEngine;

public class GUIWorldHubAnchor : MonoBehaviour
{
	public static GUIWorldHubAnchor Instance { get; private set; }

	private void OnEnable()
	{
		Instance = this;
	}

	private void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}
}
