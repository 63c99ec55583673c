/*
 * Base of the rows kept by a GUIElementList. SizeOffset is the room the element takes beyond the
 * list's own step (y negative going down); the list adds these up when it lays its elements out.
 */
using UnityEngine;

public class GUIElement_Base : MonoBehaviour
{
	public virtual Vector2 SizeOffset { get { return Vector2.zero; } }
}
