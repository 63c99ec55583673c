/*
 * A path through points given in this object's local space. Length is the length of the path
 * along its straight segments, and GetWorldPos gives the world point at a distance along it,
 * clamped to its ends.
 */
using UnityEngine;

public class Spline : MonoBehaviour
{
	public Vector3[] points = new Vector3[0];

	public float Length
	{
		get
		{
			float length = 0f;
			for (int i = 1; i < points.Length; i++)
			{
				length += Vector3.Distance(points[i - 1], points[i]);
			}
			return length;
		}
	}

	public Vector3 GetWorldPos(float distance)
	{
		if (points.Length == 0)
		{
			return transform.position;
		}
		for (int i = 1; i < points.Length; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (distance <= segment)
			{
				return transform.TransformPoint(Vector3.Lerp(points[i - 1], points[i], segment > 0f ? Mathf.Max(0f, distance) / segment : 0f));
			}
			distance -= segment;
		}
		return transform.TransformPoint(points[points.Length - 1]);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		for (int i = 1; i < points.Length; i++)
		{
			Gizmos.DrawLine(transform.TransformPoint(points[i - 1]), transform.TransformPoint(points[i]));
		}
	}
}
