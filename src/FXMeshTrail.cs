/*
 * Draws a trail by rendering the mesh once per recorded pose each frame, keeping the poses in a
 * fixed ring buffer of maxSegments. While Emit is on, a new segment is recorded each time the
 * object moves at least minSegmentDistance; otherwise the newest segment follows the transform.
 */
using UnityEngine;

public class FXMeshTrail : MonoBehaviour
{
	private struct Segment
	{
		public Vector3 position;

		public Quaternion rotation;
	}

	public Mesh mesh;

	public Material material;

	public float lifeTime = 1f;

	public int maxSegments = 50;

	public float minSegmentDistance = 0.25f;

	private float m_minSegmentDistanceSqr;

	private Segment[] m_segments;

	private bool m_emit;

	private int m_currentSegment = -1;

	private int m_segmentCount;

	private Vector3 m_lastPosition;

	public bool Emit
	{
		get
		{
			return m_emit;
		}
		set
		{
			m_emit = value;
		}
	}

	public void Clear()
	{
		// Resetting to -1 makes the next segment overwrite slot 0, and the count is reset, so older
		// poses no longer draw.
		m_currentSegment = -1;
		m_segmentCount = 0;
		GenerateSegment(base.transform.position, base.transform.rotation);
	}

	private void DrawMeshes()
	{
		Matrix4x4 identity = Matrix4x4.identity;
		Vector3 lossyScale = base.transform.lossyScale;
		for (int i = 0; i < m_segmentCount; i++)
		{
			identity.SetTRS(m_segments[i].position, m_segments[i].rotation, lossyScale);
			Graphics.DrawMesh(mesh, identity, material, base.gameObject.layer);
		}
	}

	private void Awake()
	{
		m_segments = new Segment[maxSegments];
		m_minSegmentDistanceSqr = minSegmentDistance * minSegmentDistance;
	}

	private void OnEnable()
	{
		m_emit = false;
		m_currentSegment = -1;
		m_segmentCount = 0;
		GenerateSegment(base.transform.position, base.transform.rotation);
	}

	private void OnDisable()
	{
	}

	private void LateUpdate()
	{
		if (m_emit)
		{
			Vector3 position = base.transform.position;
			Quaternion rotation = base.transform.rotation;
			// Comparing squared distances avoids a square root; 0.25 units gives a threshold of
			// 0.0625.
			if ((position - m_lastPosition).sqrMagnitude >= m_minSegmentDistanceSqr)
			{
				GenerateSegment(position, rotation);
			}
			else
			{
				m_segments[m_currentSegment].position = position;
				m_segments[m_currentSegment].rotation = rotation;
			}
		}
		DrawMeshes();
	}

	private void GenerateSegment(Vector3 position, Quaternion rotation)
	{
		if (m_segmentCount < maxSegments)
		{
			m_segmentCount++;
		}
		// With 50 segments, index 49 increments to 50 and wraps to 0, overwriting the oldest pose.
		if (++m_currentSegment >= maxSegments)
		{
			m_currentSegment -= maxSegments;
		}
		m_segments[m_currentSegment].position = position;
		m_segments[m_currentSegment].rotation = rotation;
		m_lastPosition = position;
	}
}
