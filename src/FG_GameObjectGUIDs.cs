/*
 * Holds hidden arrays of GUID strings and objects, and raises one static dirty flag, shared by all
 * instances, whenever any instance is constructed, awakened, disabled or destroyed.
 */
using UnityEngine;

/// <summary>
/// Attach this script to quickly see all the objects this scene/prefab references in their GUID form.
/// </summary>
public class FG_GameObjectGUIDs : MonoBehaviour
{
    [HideInInspector]
    public string[] guids = new string[0];
    [HideInInspector]
    public Object[] objects = new Object[0];
    [System.NonSerialized]
    public static bool _dirty=true;

    private FG_GameObjectGUIDs()
	{
		_dirty = true;
	}

	void Awake()
	{
		_dirty = true;
	}

	void OnDisable()
	{
		_dirty = true;
	}

	void OnDestroy()
	{
		_dirty = true;
	}

}
