/*
 * Freezes the player every frame the player's position lies in a width × height box centred on
 * this object. The half sizes are cached in Awake, so later edits to width or height change the
 * gizmo but not the test.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
	protected float m_halfWidth;
	protected float m_halfHeight;

	public float width = 1.0f;
	public float height = 1.0f;

	protected void Awake()
	{
		m_halfWidth = width * 0.5f;
		m_halfHeight = height * 0.5f;
	}
	
	void Update()
	{
		if(Player.Instance)
		{
			// Object minus player; the box test is symmetric, so the sign of the difference does
			// not matter.
			Vector2 shortestDifference = transform.position - Player.Instance.transform.position;

			if(shortestDifference.x >= -m_halfWidth && shortestDifference.x <= m_halfWidth
				&& shortestDifference.y >= -m_halfHeight && shortestDifference.y <= m_halfHeight)
			{
				Player.Instance.Freeze();
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, new Vector3(width, height, 0.0f));
	}
}
