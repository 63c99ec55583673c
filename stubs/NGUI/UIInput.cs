/*
 * Stand-in for NGUI's UIInput (the UI library is not in the repository): a text field holding the
 * typed value, shown on its label, running its onChange list when the value changes; it is
 * selected while it is UICamera's selected object.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			string newValue = value ?? "";
			if (m_value == newValue)
			{
				return;
			}
			m_value = newValue;
			if (label != null)
			{
				label.text = m_value;
			}
			EventDelegate.Execute(onChange);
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
