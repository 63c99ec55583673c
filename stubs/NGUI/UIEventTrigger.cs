/*
 * Stand-in for NGUI's UIEventTrigger (the UI library is not in the repository): runs its onClick
 * list when UICamera sends the object OnClick.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private void OnClick()
	{
		if (enabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}
