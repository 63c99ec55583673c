/*
 * Keeps a static list of every live background camera, sorted by camera depth, which the
 * background renderer walks each frame. Each instance adds itself and re-sorts the list in Awake,
 * and removes itself when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents a camera that renders to the static background canvas when visible
/// </summary>
public class BackgroundTextureCamera : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by the Camera property from the Camera on this object.
    /// </summary>
    private Camera m_camera = null;
    private static List<BackgroundTextureCamera> s_instances = new List<BackgroundTextureCamera>();

    public static List<BackgroundTextureCamera> Instances
    {
        get { return s_instances; }
    }

    public Camera Camera
    {
        get
        {
            if (m_camera == null)
            {
                m_camera = GetComponent<Camera>();
            }

            return m_camera;
        }
    }

    /// <summary>
    /// Ascending depth, so lower-depth cameras come first in the list and are rendered first.
    /// </summary>
    private int Compare(BackgroundTextureCamera a, BackgroundTextureCamera b)
    {
        return a.Camera.depth.CompareTo(b.Camera.depth);
    }

    void Awake()
    {
        s_instances.Add(this);
        // Sorting on each add keeps the list ordered, but a depth changed later is not re-sorted.
        s_instances.Sort(new System.Comparison<BackgroundTextureCamera>(Compare));
    }

    void OnDestroy()
    {
        s_instances.Remove(this);
    }
}
