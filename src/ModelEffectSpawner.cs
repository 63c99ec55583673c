/*
 * When a model event whose name matches eventName arrives, spawns effectPrefab from the pool at
 * this object's position, either with this object's rotation or with no rotation, depending on
 * inheritRotation.
 */
using UnityEngine;

public class ModelEffectSpawner : MonoBehaviour
{
	public string eventName = string.Empty;
	public GameObject effectPrefab;
	public bool inheritRotation = true;

	private void OnModelEvent(ModelMesh.ModelEvent ev)
	{
		if(ev.name == eventName && effectPrefab)
		{
			Pool.Spawn(effectPrefab, transform.position, inheritRotation ? transform.rotation : Quaternion.identity);
		}
	}
}
