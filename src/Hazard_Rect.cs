/*
 * A hazard that covers a rectangle of size around its position (in its own rotated frame). Each
 * physics step it tests the local player's position, and hits the player on the step it enters.
 */
using UnityEngine;

public class Hazard_Rect : Hazard
{
	public Vector2 size = new Vector2(2f, 2f);

	private bool m_isPlayerInside;

	protected virtual void HitPlayer(Player player)
	{
		player.Hit(this);
	}

	private bool Contains(Vector3 position)
	{
		Vector3 local = transform.InverseTransformPoint(position);
		return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
	}

	private void FixedUpdate()
	{
		Player player = Player.Instance;
		bool isInside = player && !player.IsDisabling && Contains(player.transform.position);
		if (isInside && !m_isPlayerInside)
		{
			HitPlayer(player);
		}
		m_isPlayerInside = isInside;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, new Vector3(size.x, size.y, 0f));
		Gizmos.matrix = Matrix4x4.identity;
	}
}
