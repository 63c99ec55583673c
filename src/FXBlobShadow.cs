/*
 * Keeps a shadow sprite on the ground below this object, tilted to the ground normal and fading
 * with height.
 */
using UnityEngine;

public class FXBlobShadow : MonoBehaviour
{
	public SpriteRenderer sprite;
	public float maxDistance = 50f;

	private void LateUpdate()
	{
		float offset = 0.1f;
		Vector3 position = base.transform.position;
		float groundHeight = 0f;
		Vector2 groundNormal = Vector3.up;
		if (Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position, ref groundHeight, ref groundNormal))
		{
			base.transform.rotation = GeometryUtils.QuaternionFromUp(groundNormal);
			Vector3 normalized = position;
			normalized.y = groundHeight;
			normalized += (Vector3)(groundNormal * offset);
			sprite.transform.position = normalized;
			Color color = sprite.color;
			// At 25 units above the ground with maxDistance 50, alpha is 0.5; below the ground it
			// stays 1.
			color.a = 1f - Mathf.Max(0f, position.y - groundHeight) / maxDistance;
			sprite.color = color;
		}
	}
}
