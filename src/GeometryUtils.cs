/*
 * 2D geometry helpers for actors moving in the XY plane: angles in degrees about Z, where a
 * rotation of 0 faces right (+X) with up (+Y); normals of line segments; segment intersection;
 * and the signed angle between two directions about an axis.
 */
using UnityEngine;

public static class GeometryUtils
{
	/// <summary>
	/// A contact slot that can be marked unused.
	/// </summary>
	public struct ContactInfo
	{
		public bool isValid;

		public void Invalidate()
		{
			isValid = false;
		}
	}

	/// <summary> The vector turned 90 degrees clockwise: an up normal gives the right direction. </summary>
	public static Vector2 RotateRight(Vector2 v)
	{
		return new Vector2(v.y, -v.x);
	}

	/// <summary> The rotation about Z whose right direction is v. </summary>
	public static float RotationFromRight(Vector2 right)
	{
		return Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg;
	}

	/// <summary> The rotation about Z whose up direction is v. </summary>
	public static float RotationFromUp(Vector2 up)
	{
		return Mathf.Atan2(up.y, up.x) * Mathf.Rad2Deg - 90.0f;
	}

	public static Quaternion QuaternionFromRight(Vector2 right)
	{
		return Quaternion.Euler(0.0f, 0.0f, RotationFromRight(right));
	}

	public static Quaternion QuaternionFromUp(Vector2 up)
	{
		return Quaternion.Euler(0.0f, 0.0f, RotationFromUp(up));
	}

	/// <summary> The angle wrapped into (-180, 180]. </summary>
	public static float NormaliseAngle180(float angle)
	{
		angle = Mathf.Repeat(angle, 360.0f);
		return angle > 180.0f ? angle - 360.0f : angle;
	}

	/// <summary> The upward normal of the segment from a to b (left of its direction). </summary>
	public static void CalculateNormal(Vector3 a, Vector3 b, out Vector2 normal)
	{
		Vector2 dir = ((Vector2)(b - a)).normalized;
		normal = new Vector2(-dir.y, dir.x);
	}

	public static void CalculateNormal(Vector3 a, Vector3 b, out Vector3 normal)
	{
		Vector2 normal2;
		CalculateNormal(a, b, out normal2);
		normal = normal2;
	}

	/// <summary>
	/// Where the segments p0-p1 and q0-q1 cross in the XY plane; false when they do not.
	/// </summary>
	public static bool LineLineIntersection2D(Vector3 p0, Vector3 p1, Vector3 q0, Vector3 q1, ref Vector3 intersection)
	{
		Vector2 r = (Vector2)(p1 - p0);
		Vector2 s = (Vector2)(q1 - q0);
		float denominator = r.x * s.y - r.y * s.x;
		if (Mathf.Approximately(denominator, 0.0f))
			return false;

		Vector2 qp = (Vector2)(q0 - p0);
		float t = (qp.x * s.y - qp.y * s.x) / denominator;
		float u = (qp.x * r.y - qp.y * r.x) / denominator;
		if (t < 0.0f || t > 1.0f || u < 0.0f || u > 1.0f)
			return false;

		intersection = p0 + (p1 - p0) * t;
		return true;
	}

	/// <summary>
	/// The signed angle from one direction to another, both projected onto the plane normal to
	/// axis; positive when counter-clockwise seen from the axis' tip.
	/// </summary>
	public static float AngleAroundAxis(Vector3 from, Vector3 to, Vector3 axis)
	{
		from = Vector3.ProjectOnPlane(from, axis);
		to = Vector3.ProjectOnPlane(to, axis);
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0.0f ? -angle : angle;
	}
}
