/*
 * Shows either the saved best distance for the mission or its own position rounded down to a
 * multiple of step.
 */
using UnityEngine;

public class DistanceSign : MonoBehaviour 
{
	public UILabel label;
	public bool best;
	public int step = 500;

	public void SetDistance(int distance)
	{
		label.text = distance.ToString("N0");
	}

	void OnEnable()
	{
		if(best)
		{
			int bestDistance = SaveGameManager.GetBestDistance(Mission.Instance.MissionId);
			SetDistance(bestDistance);
		}
		else
		{
			// Removing the accumulated origin offset gives the distance since the start: x 1234
			// with step 500 shows 1000.
			float x = transform.position.x - Location.Instance.AccumulatedOriginOffset.x;
			int rounded = Mathf.FloorToInt(x / step) * step;
			SetDistance(rounded);
		}

		// Mirrors the label when the camera is flipped.
		label.transform.localScale = MainCamera.Instance.FlipHorizontal ? new Vector3(-1, 1, 1) : Vector3.one;
	}
}
