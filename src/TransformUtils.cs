/*
 * Transform helpers. Instantiate places a copy of a prefab at a parent: attached, it becomes the
 * parent's child with the prefab's local position, rotation and scale; otherwise it only takes the
 * parent's position and rotation. Pooled copies come from the Pool (null when there is none).
 */
using UnityEngine;

public static class TransformUtils
{
	public static GameObject Instantiate(GameObject prefab, Transform parent, bool attach = true, bool pooled = false)
	{
		if (!prefab)
			return null;

		GameObject instance = pooled
			? Pool.Spawn(prefab, parent.position, parent.rotation)
			: (GameObject)Object.Instantiate(prefab, parent.position, parent.rotation);
		if (!instance)
			return null;

		if (attach)
		{
			instance.transform.parent = parent;
			instance.transform.localPosition = prefab.transform.localPosition;
			instance.transform.localRotation = prefab.transform.localRotation;
			instance.transform.localScale = prefab.transform.localScale;
		}
		return instance;
	}

	public static T Instantiate<T>(T prefab, Transform parent, bool attach = true, bool pooled = false) where T : Component
	{
		if (!prefab)
			return null;

		GameObject instance = Instantiate(prefab.gameObject, parent, attach, pooled);
		return instance ? instance.GetComponent<T>() : null;
	}

	/// <summary> A new empty child with zeroed local position and rotation. </summary>
	public static Transform CreateChild(string name, Transform parent)
	{
		Transform child = new GameObject(name).transform;
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
		return child;
	}

	/// <summary> Moves every direct child by the offset. </summary>
	public static void MoveChildren(this Transform parent, Vector3 offset)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			parent.GetChild(i).position += offset;
		}
	}

	public static void SetLayerRecursively(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; ++i)
		{
			SetLayerRecursively(transform.GetChild(i), layer);
		}
	}
}
