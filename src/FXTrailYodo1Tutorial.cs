/*
 * Draws a trail behind the object by keeping a history of its positions, up to maxSegments, and
 * sending them to the LineRenderer with the newest point as vertex 0. Awake configures the
 * renderer and allocates the buffer. OnEnable seeds the buffer and shows the line. LateUpdate then
 * appends one point per frame, shifting the oldest point out once the buffer is full.
 */
using System;
using UnityEngine;

public class FXTrailYodo1Tutorial : MonoBehaviour
{
    public float lifeTime = 1.0f;

    public int maxSegments = 50;
    public float startWidth = 0.2f;
    public float endWidth;

    public Color startColor = Color.white;
    public Color endColor = Color.black;
    public Material material;

    private float TimeLastChange;

    private bool NeedChange = true;

    public float StartWidth
    {
        get { return startWidth; }

        set
        {
            startWidth = value;
            // This needs Awake to have run first, because m_lineRenderer is only assigned there.
            m_lineRenderer.SetWidth(startWidth, endWidth);
        }
    }

    public Color StartColor
    {
        get { return startColor; }

        set
        {
            startColor = value;
            m_lineRenderer.SetColors(startColor, endColor);
        }
    }

    private LineRenderer m_lineRenderer;
    private Vector3[] m_positions;
    private int m_currentSegment;


    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        m_lineRenderer.SetVertexCount(maxSegments);
        m_lineRenderer.SetWidth(startWidth, endWidth);
        m_lineRenderer.SetColors(startColor, endColor);
        m_lineRenderer.material = material;
        // The line stays hidden until OnEnable has seeded the position buffer.
        m_lineRenderer.enabled = false;

        m_positions = new Vector3[maxSegments];
    }

    void OnEnable()
    {
        Vector3 position = transform.position;

        // Every slot is overwritten with the current position, so points left from an earlier
        // enable are never drawn.
        for (int i = 0; i < maxSegments; i++)
        {
            m_positions[i] = position;
        }

        // Starting at -1 means the increment in GenerateSegment lands on index 0, which gives a
        // single vertex.
        m_currentSegment = -1;
        GenerateSegment();
        m_lineRenderer.enabled = true;
    }

    void OnDisable()
    {
        m_lineRenderer.enabled = false;
    }

    void LateUpdate()
    {
        GenerateSegment();
    }

    private void GenerateSegment()
    {
        m_currentSegment++;

        // Once the buffer is full, every point moves down one slot. With maxSegments 50, index 50
        // shifts slots 1..49 into 0..48, and the newest point goes at 49.
        if (m_currentSegment >= maxSegments)
        {
            int lastSegment = maxSegments - 1;

            for (int i = 0; i < lastSegment; i++)
            {
                m_positions[i] = m_positions[i + 1];
            }

            m_currentSegment = lastSegment;
        }
        else
        {
            // While the buffer is filling, the vertex count grows by one each call: 1, 2, … up to
            // maxSegments.
            m_lineRenderer.SetVertexCount(m_currentSegment + 1);
        }

        m_positions[m_currentSegment] = transform.position;

        if (NeedChange || Time.realtimeSinceStartup > (TimeLastChange + 0.50f))
        {
            NeedChange = true;
            TimeLastChange = Time.realtimeSinceStartup;
        }

        // j walks the history backwards, so vertex i gets the point recorded i frames ago.
        int j = m_currentSegment;

        for (int i = 0; i <= m_currentSegment; i++)
        {
            if (NeedChange)
            {
                var new_position = UnityEngine.Random.RandomRange(-0.01f, 0.01f);

                // The offset grows with vertex age. Vertex 10 moves -0.5 on x and +0.15 on y, so
                // older points drift left and up, with a random ±0.01 jitter on x.
                m_lineRenderer.SetPosition(i, m_positions[j] +
                    new Vector3(-0.05f * i + new_position, i * 0.015f, 0.0f));
            }
            else
            {
                m_lineRenderer.SetPosition(i, m_positions[j]);
            }
            j--;
        }
    }
}
