/*
 * Stand-in for NGUI's UIGrid (the UI library is not in the repository): lays its active children
 * out in cells of cellWidth x cellHeight, left to right and top to bottom (Horizontal) or top to
 * bottom and left to right (Vertical), starting a new line after maxPerLine cells (0: one line).
 */
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		int cell = 0;
		int line = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * cell, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * cell, z);
			if (++cell >= maxPerLine && maxPerLine > 0)
			{
				cell = 0;
				line++;
			}
		}
	}
}
