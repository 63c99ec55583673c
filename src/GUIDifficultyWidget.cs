/*
 * Shows the current difficulty: its name and the matching marker object.
 */
using UnityEngine;

public class GUIDifficultyWidget : MonoBehaviour
{
	public UILabel difficultyLabel;
	public GameObject easyObject;
	public GameObject hardObject;
	public string easyTerm = "DIFFICULTY_EASY";
	public string hardTerm = "DIFFICULTY_HARD";

	public void Refresh()
	{
		bool isHard = Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard;
		GUIUtils.SetTerm(difficultyLabel, isHard ? hardTerm : easyTerm);
		easyObject.SetActive(!isHard);
		hardObject.SetActive(isHard);
	}
}
