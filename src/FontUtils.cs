/*
 * Estimates a number's drawn width as five character sizes per digit plus half that per thousands
 * comma. For example, 12345 has 5 digits and 1 comma, giving 5.5 spaces.
 */
using UnityEngine;

public class FontUtils : MonoBehaviour {
	public static float GetNumericStringWidth(TextMesh textMesh, int value){
		float spaceWidth = textMesh.characterSize * 5.0f;
		float commaWidth = spaceWidth * 0.5f;
		int strLength = Mathf.Max(1, Mathf.FloorToInt(Mathf.Log10(value) + 1));
		int commaCount = (strLength-1)/3;
		return strLength * spaceWidth + commaCount * commaWidth;
	}
}
