/*
 * A trail drawn with the LineRenderer on this object through the positions it has passed, newest
 * first, up to maxSegments points. StartWidth sets the width at the head; Clear starts the trail
 * again from the current position.
 */
using UnityEngine;

public class FXTrail : MonoBehaviour
{
	public int maxSegments = 30;
	public float startWidth = 0.5f;
	public float endWidth;
	public Color startColor = Color.white;
	public Color endColor = new Color(1f, 1f, 1f, 0f);
	public Material material;

	private LineRenderer m_lineRenderer;
	private Vector3[] m_positions;
	private int m_count;

	public float StartWidth
	{
		get
		{
			return startWidth;
		}
		set
		{
			startWidth = value;
			m_lineRenderer.SetWidth(startWidth, endWidth);
		}
	}

	public void Clear()
	{
		m_count = 0;
		AddPosition();
	}

	private void AddPosition()
	{
		for (int i = Mathf.Min(m_count, maxSegments - 1); i > 0; i--)
		{
			m_positions[i] = m_positions[i - 1];
		}
		m_positions[0] = transform.position;
		m_count = Mathf.Min(m_count + 1, maxSegments);
		m_lineRenderer.SetVertexCount(m_count);
		for (int i = 0; i < m_count; i++)
		{
			m_lineRenderer.SetPosition(i, m_positions[i]);
		}
	}

	private void Awake()
	{
		m_lineRenderer = GetComponent<LineRenderer>();
		if (!m_lineRenderer)
		{
			m_lineRenderer = gameObject.AddComponent<LineRenderer>();
		}
		m_lineRenderer.SetWidth(startWidth, endWidth);
		m_lineRenderer.SetColors(startColor, endColor);
		m_lineRenderer.material = material;
		m_positions = new Vector3[maxSegments];
	}

	private void OnEnable()
	{
		m_lineRenderer.enabled = true;
		Clear();
	}

	private void OnDisable()
	{
		m_lineRenderer.enabled = false;
	}

	private void LateUpdate()
	{
		AddPosition();
	}
}
