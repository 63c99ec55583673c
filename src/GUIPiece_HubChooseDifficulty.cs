/*
 * Lets the player pick easy or hard difficulty and shows the best combo next to it. Both buttons
 * share one click handler. The handler writes the choice to RankManager and then calls
 * UpdateDifficulty, which redraws the buttons, the combo label and the fill from RankManager and
 * StuntManager.
 */
using UnityEngine;

public class GUIPiece_HubChooseDifficulty : GUIPiece
{
	public GUIButton easyButton;
	public Sound easySound;
	public GUIButton hardButton;
	public Sound hardSound;

	public UILabel comboMaxLabel;
	public Renderer[] comboFillRenderers;
	public Texture easyComboFillTexture;
	public Texture hardComboFillTexture;
	public GameObject hardComboAddonObject;
	public Transform comboPunchPivot;
	public int minCombo = 2;
	public float comboPunchDuration = 0.35f;
	public float comboPunchScale = 1.2f;

	protected override void OnShowing()
	{
		base.OnShowing();
		
		UpdateDifficulty();
		
		Difficulty difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
		// Gives UI navigation focus to the button of the stored difficulty, so selection starts on
		// the current choice.
		UICamera.selectedObject = (difficulty == Difficulty.Easy) ? easyButton.gameObject : hardButton.gameObject;

        Yodo1SDKManager.EventWithJson("CLICK_SHOW_ChooseDifficulty", string.Empty);
    }

	protected override void Awake()
	{
		base.Awake();
		
		easyButton.Clicked += OnButtonClicked;
		hardButton.Clicked += OnButtonClicked;
	}
	
	private void OnButtonClicked(GUIButton button)
	{
		// Only these two buttons are subscribed in Awake, so any button other than the easy one
		// means Hard.
		Difficulty difficulty = (button == easyButton) ? Difficulty.Easy : Difficulty.Hard;
		Singleton<RankManager>.Instance.CurrentDifficulty = difficulty;
		
		UpdateDifficulty();
		
		SoundManager.Instance.PlaySound((difficulty == Difficulty.Easy) ? easySound : hardSound, SoundGroup.UI);

		// Punch combo numbers
		comboPunchPivot.localScale = Vector3.one;
		// Scale is reset and running tweens are killed first, so rapid clicks restart the punch
		// from normal size instead of compounding it.
		Go.killAllTweensWithTarget(comboPunchPivot);
		Go.to(comboPunchPivot, comboPunchDuration, new GoTweenConfig().scale(comboPunchScale, false).setEaseType(GoEaseType.Punch));
	}
	
	private void UpdateDifficulty()
	{
		Difficulty difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
		easyButton.IsSelected = (difficulty == Difficulty.Easy);
		hardButton.IsSelected = (difficulty == Difficulty.Hard);

		int combo = Singleton<StuntManager>.Instance.MaxCombo;
		comboMaxLabel.text = combo.ToString();
		
		// Calculate which fillers are one and which are off
		float ratio = Singleton<StuntManager>.Instance.MaxComboFillRatio;
		// Picks one fill step from the ratio. With 5 renderers and a ratio of 0.6, 0.6 * 4 = 2.4,
		// which floors to index 2; a ratio of 1 picks the last renderer.
		int index = Mathf.FloorToInt(ratio * (comboFillRenderers.Length - 1));
		for (int i = 0; i < comboFillRenderers.Length; ++i)
		{
			// Exactly one renderer stays enabled, and it is the one that gets the difficulty
			// texture below.
			comboFillRenderers[i].enabled = i == index;
		}
		
		// Sets the texture on the combo filler based on the current difficulty
		comboFillRenderers[index].material.mainTexture = (difficulty == Difficulty.Easy) ? easyComboFillTexture : hardComboFillTexture;
		// The addon is shown only in hard mode and hidden again when easy is chosen.
		hardComboAddonObject.SetActive(difficulty == Difficulty.Hard);
	}
}
