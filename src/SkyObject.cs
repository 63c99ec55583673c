/*
 * Moves the object at a constant velocity along its own right and up axes, with both speeds drawn
 * from their ranges on each enable. In the editor, OnDrawGizmos draws a white line of length 2 *
 * radius through the object along its right axis.
 */
using UnityEngine;

public class SkyObject : MonoBehaviour
{
    public float radius = 20f;

    public enum SpawnEdge
    {
        Left,
        Right,
        Both
    }

    public SpawnEdge spawnEdge = SpawnEdge.Both;
    public FloatRange spawnDelay = new FloatRange(5f, 30f);
    public FloatRange verticalRatio = new FloatRange(0.5f, 0.9f);
    public FloatRange depth = new FloatRange(500f, 800f);
    public FloatRange speed = new FloatRange(20f, 30f);
    public FloatRange verticalSpeed = new FloatRange(-10f, 10f);

    private float m_speed;
    private float m_verticalSpeed;

    private void OnEnable()
    {
        m_speed = speed.GetRandomValue();
        m_verticalSpeed = verticalSpeed.GetRandomValue();
    }

    private void Update()
    {
        Vector3 pos = transform.position;
        // Speeds are per second, so scaling by Time.deltaTime keeps motion independent of frame
        // rate. Negative values move against the axes, and the direction follows the object's
        // rotation.
        pos += transform.right * (m_speed * Time.deltaTime);
        pos += transform.up * (m_verticalSpeed * Time.deltaTime);
        transform.position = pos;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawLine(transform.position - transform.right * radius, transform.position + transform.right * radius);
    }
}
