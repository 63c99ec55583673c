/*
 * Stand-in for NGUI's UIWidget and UIDrawCall (the UI library is not in the repository): a
 * rectangle of width x height UI units centred on its transform, with a colour (whose a is the
 * alpha) and a depth. There is no renderer: drawCall only carries the render queue the widget
 * would be drawn in, its panel's starting queue plus its depth. OnUpdate runs every frame.
 */
using UnityEngine;

public class UIWidget : UIRect
{
	/// <summary>
	/// Drawing order within the panel, higher on top.
	/// </summary>
	public int depth;

	[SerializeField]
	private Color m_color = Color.white;
	[SerializeField]
	private int m_width = 100;
	[SerializeField]
	private int m_height = 100;
	private UIDrawCall m_drawCall = new UIDrawCall();

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int width
	{
		get { return m_width; }
		set { m_width = Mathf.Max(value, minWidth); }
	}

	public int height
	{
		get { return m_height; }
		set { m_height = Mathf.Max(value, minHeight); }
	}

	public virtual int minWidth
	{
		get { return 2; }
	}

	public virtual int minHeight
	{
		get { return 2; }
	}

	/// <summary>
	/// Left, bottom, right and top edges in local units.
	/// </summary>
	public Vector4 drawingDimensions
	{
		get { return new Vector4(-m_width * 0.5f, -m_height * 0.5f, m_width * 0.5f, m_height * 0.5f); }
	}

	/// <summary>
	/// Null while the widget is not drawn (inactive, disabled or outside any panel).
	/// </summary>
	public UIDrawCall drawCall
	{
		get
		{
			UIPanel panel = isActiveAndEnabled ? GetComponentInParent<UIPanel>() : null;
			if (panel == null)
			{
				return null;
			}
			m_drawCall.renderQueue = panel.startingRenderQueue + depth;
			return m_drawCall;
		}
	}

	protected void Update()
	{
		OnUpdate();
	}

	/// <summary>
	/// Per-frame hook for widgets that follow something.
	/// </summary>
	protected virtual void OnUpdate()
	{
	}
}

public class UIDrawCall
{
	public int renderQueue;
}
