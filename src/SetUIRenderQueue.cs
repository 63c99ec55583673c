using UnityEngine;

/// <summary>
/// Allows syncing of UI widget render queue, primarily applied to particles to have particles render in front or behind UI.
/// </summary>
public class SetUIRenderQueue : MonoBehaviour
{
	public enum RenderType
	{
		FRONT = 0,
		BACK
	}

    public UIWidget m_target;
	public RenderType m_type;
	public int offset = 1;

	private Renderer[] m_renderers;
	private int m_lastQueue;
	private bool m_hasWarnedMissingTarget;

    /// <summary>
    /// Children's renderers are collected once, including inactive ones, so renderers added later
    /// are not updated.
    /// </summary>
    void Start()
    {
		m_renderers = GetComponentsInChildren<Renderer>(true);
    }

    void LateUpdate()
    {
		// The widget gets a draw call only once it is drawn, so the queue is left alone until
		// then.
		if (m_target == null || m_target.drawCall == null)
		{
			if (!m_hasWarnedMissingTarget)
			{
				m_hasWarnedMissingTarget = true;
			}

			return;
		}

		int queue = m_target.drawCall.renderQueue;
		// FRONT puts the particles offset queues after the widget's draw call; BACK puts them
		// offset queues before it.
		queue += (m_type == RenderType.FRONT) ? offset : -offset;

		// Materials are only rewritten when the target queue changes.
		if (m_lastQueue != queue)
		{
			m_lastQueue = queue;

			foreach (Renderer renderer in m_renderers)
			{
				renderer.material.renderQueue = m_lastQueue;
			}
		}
    }
}
