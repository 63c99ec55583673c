/*
 * Keeps a static registry of enabled hurdles and gives their one or two jump lines as world-space
 * points. The points are cached each time the hurdle is enabled. They are recomputed on every call
 * only for hurdles marked as able to move.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hurdle : MonoBehaviour
{
    public string category = string.Empty;
    public Vector2 line1Start = new Vector2(0f, 0f);
    public Vector2 line1End = new Vector2(0f, 10f);
    public bool useLine2 = true;
    public Vector2 line2Start = new Vector2(10f, 0f);
    public Vector2 line2End = new Vector2(10f, 10f);

    [Tooltip("Enable if this hurdle can dynamically spawn both inside and outside a cave. Ensure that the start points aren't under the terrain")]
    public bool checkPlayerIsInsideCave = false;
    public bool canHurdleMove;

    private static List<Hurdle> s_instances = new List<Hurdle>();

    private Vector3[] m_worldPoints;

    public static List<Hurdle> Instances
    {
        get
        {
            return s_instances;
        }
    }

    public Vector3[] GetWorldPoints()
    {
        bool flag = canHurdleMove;
        // The array is sized on the first call after each enable, so a change to useLine2 only
        // takes effect after the hurdle is re-enabled.
        if (m_worldPoints == null)
        {
            m_worldPoints = new Vector3[useLine2 ? 4 : 2];
            flag = true;
        }
        if (flag)
        {
            // Points are stored as start then end for each line; for an unrotated, unscaled hurdle
            // at (5, 0), line1Start and line1End give (5, 0, 0) and (5, 10, 0).
            m_worldPoints[0] = base.transform.TransformPoint(line1Start);
            m_worldPoints[1] = base.transform.TransformPoint(line1End);
            if (useLine2)
            {
                m_worldPoints[2] = base.transform.TransformPoint(line2Start);
                m_worldPoints[3] = base.transform.TransformPoint(line2End);
            }
        }
        // The cached array itself is returned, so a caller that writes to it changes what later
        // calls get.
        return m_worldPoints;
    }

    public bool HasPlayerPerformedTrick { get; set; }

    private void OnEnable()
    {
        s_instances.Add(this);
        m_worldPoints = null;
    }

    private void OnDisable()
    {
        s_instances.Remove(this);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(base.transform.TransformPoint(line1Start), base.transform.TransformPoint(line1End));
        if (useLine2)
        {
            Gizmos.DrawLine(base.transform.TransformPoint(line2Start), base.transform.TransformPoint(line2End));
        }
    }
}
