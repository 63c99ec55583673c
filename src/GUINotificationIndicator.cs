/*
 * A badge with a count, shown only while the count is above zero.
 */
using UnityEngine;

public class GUINotificationIndicator : MonoBehaviour
{
	public GameObject badgeObject;
	public UILabel countLabel;

	private int m_count;

	public int Count
	{
		get { return m_count; }
		set
		{
			m_count = value;
			badgeObject.SetActive(value > 0);
			countLabel.text = value.ToString();
		}
	}
}
