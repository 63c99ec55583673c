/*
 * Sets the active flag on an object and every descendant, children first and then the object
 * itself.
 */
using UnityEngine;


public class GameObjectUtils
{
	public static void SetActiveRecursively(GameObject obj, bool active)
	{
		Transform transform = obj.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			SetActiveRecursively(transform.GetChild(i).gameObject, active);
		}

		obj.SetActive(active);
	}
}
