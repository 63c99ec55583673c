/*
 * Holds the name label and button for one support category entry and has no behaviour of its own.
 */
using UnityEngine;

public class GUIElement_HubSupportCategory : GUIElement_Base
{
	public UILabel nameLabel;
	public GUIButton button;
}
