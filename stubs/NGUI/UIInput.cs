/*
 * Stand-in for NGUI's UIInput (the UI library is not in the repository): a text field holding the
 * typed value, shown on its label; it is selected while it is UICamera's selected object.
 */
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField]
	private string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			m_value = value ?? "";
			if (label != null)
			{
				label.text = m_value;
			}
		}
	}

	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (isSelected)
			{
				UICamera.selectedObject = null;
			}
		}
	}
}
