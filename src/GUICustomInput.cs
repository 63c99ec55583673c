/*
 * The direction held on the directional keys, for screens that move a tool with them: each axis
 * -1, 0 or 1.
 */
using UnityEngine;

public static class GUICustomInput
{
	public static Vector2 Direction
	{
		get
		{
			float x = (Input.GetKey(KeyCode.RightArrow) ? 1.0f : 0.0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1.0f : 0.0f);
			float y = (Input.GetKey(KeyCode.UpArrow) ? 1.0f : 0.0f) - (Input.GetKey(KeyCode.DownArrow) ? 1.0f : 0.0f);
			return new Vector2(x, y);
		}
	}
}
