/*
 * Stand-in for NGUI's UILabel (the UI library is not in the repository): a widget holding text and
 * its style. There is no font rendering: the printed size is measured with a fixed advance of half
 * the font size per character (a whole one for CJK ideographs and kana) and a line height of the
 * font size, plus the spacings. Text wraps at the widget width; ResizeFreely fits the widget to
 * the text, ShrinkContent scales the text down to fit the widget.
 */
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Overflow
	{
		ShrinkContent,
		ResizeFreely,
	}

	public UIFont bitmapFont;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Effect effectStyle;
	public Vector2 effectDistance = Vector2.one;
	public Color effectColor = Color.black;

	[SerializeField]
	private string m_text = "";
	[SerializeField]
	private int m_fontSize = 16;
	[SerializeField]
	private Overflow m_overflowMethod;
	[SerializeField]
	private int m_spacingX;
	[SerializeField]
	private int m_spacingY;
	private bool m_shouldBeProcessed = true;
	private Vector2 m_printedSize;

	public string text
	{
		get { return m_text; }
		set { SetAndProcessLater(ref m_text, value ?? ""); }
	}

	public int fontSize
	{
		get { return m_fontSize; }
		set { SetAndProcessLater(ref m_fontSize, value); }
	}

	public Overflow overflowMethod
	{
		get { return m_overflowMethod; }
		set { SetAndProcessLater(ref m_overflowMethod, value); }
	}

	public int spacingX
	{
		get { return m_spacingX; }
		set { SetAndProcessLater(ref m_spacingX, value); }
	}

	public int spacingY
	{
		get { return m_spacingY; }
		set { SetAndProcessLater(ref m_spacingY, value); }
	}

	/// <summary>
	/// Size of the text as printed, in local units.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			if (m_shouldBeProcessed)
			{
				ProcessText();
			}
			return m_printedSize;
		}
	}

	/// <summary>
	/// Measures the text now and, for ResizeFreely, resizes the widget to it.
	/// </summary>
	public void ProcessText()
	{
		m_shouldBeProcessed = false;
		bool wrap = m_overflowMethod != Overflow.ResizeFreely;
		float lineHeight = m_fontSize + m_spacingY;
		float lineWidth = 0f;
		float widest = 0f;
		int lines = 1;
		foreach (char c in m_text)
		{
			if (c == '\n')
			{
				lines++;
				lineWidth = 0f;
				continue;
			}
			float advance = (c >= '\u2E80' ? m_fontSize : m_fontSize * 0.5f) + m_spacingX;
			if (wrap && lineWidth > 0f && lineWidth + advance > width)
			{
				lines++;
				lineWidth = 0f;
			}
			lineWidth += advance;
			widest = Mathf.Max(widest, lineWidth);
		}
		m_printedSize = new Vector2(widest, m_text.Length > 0 ? lines * lineHeight - m_spacingY : 0f);

		if (!wrap)
		{
			width = Mathf.CeilToInt(m_printedSize.x);
			height = Mathf.CeilToInt(m_printedSize.y);
		}
		else if (m_printedSize.y > height)
		{
			m_printedSize *= height / m_printedSize.y;
		}
	}

	private void SetAndProcessLater<T>(ref T field, T value)
	{
		if (!Equals(field, value))
		{
			field = value;
			m_shouldBeProcessed = true;
		}
	}
}
