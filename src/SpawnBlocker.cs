/*
 * When enabled, registers a horizontal band with the spawn manager of the chosen layer as an
 * avoidance zone, running from this object's position to distance units to its right, and draws
 * that band in the editor.
 */
using UnityEngine;

public class SpawnBlocker : MonoBehaviour
{
	public SpawnLayer spawnLayer;
	public float distance = 10f;

	void OnEnable()
	{
		// Registration is skipped when no manager exists for the layer.
		if (SpawnManager.GetInstance(spawnLayer))
		{
			SpawnManager.GetInstance(spawnLayer).AddSpawnAvoidance(
				transform.position,
				transform.position + new Vector3(distance, 0f, 0f));
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0f, 0f, 0.05f);
		Gizmos.DrawCube(transform.position + Vector3.right * (distance * 0.5f), new Vector3(distance, 40f, 0f));

		Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
		Gizmos.DrawLine(transform.position + new Vector3(0f, 20f), transform.position + new Vector3(0f, -20f));
		Gizmos.DrawLine(transform.position + new Vector3(distance, 20f), transform.position + new Vector3(distance, -20f));
	}
}
