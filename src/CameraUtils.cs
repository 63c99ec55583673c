/*
 * Reports whether a world point lies within the main camera's viewport, 0 to 1 on both axes
 * inclusive, and gives false without a main camera.
 */
using UnityEngine;

public static class CameraUtils
{
	public static bool IsPointVisible(Vector3 position)
	{
		Camera camera = Camera.main;
		if(!camera)
			return false;

		Vector3 cameraPoint = camera.WorldToViewportPoint(position);

		if(cameraPoint.x < 0.0f || cameraPoint.x > 1.0f ||
		   cameraPoint.y < 0.0f || cameraPoint.y > 1.0f)
		{
			return false;
		}

		return true;
	}
}
