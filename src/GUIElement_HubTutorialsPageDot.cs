/*
 * A tutorial page dot. IsSelected is write-only and toggles only selectedObject.
 */
using UnityEngine;

public class GUIElement_HubTutorialsPageDot : GUIElement_Base
{
	public GameObject selectedObject;
	public GameObject unselectedObject;
	public GUIButton button;
	
	public bool IsSelected { 
		set { selectedObject.SetActive(value);}
	}
}
