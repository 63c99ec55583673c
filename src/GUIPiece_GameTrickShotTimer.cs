/*
 * Shows the trick-shot offer timer over the player. Each frame, the fill drains while the scale
 * eases from startScale to 1 and the alpha eases from 0 to maxAlpha as TrickShotManager's timer
 * ratio rises. Showing spawns the pickup effect and schedules a random sound, which OnHiding
 * cancels if the piece hides first.
 */
using UnityEngine;

public class GUIPiece_GameTrickShotTimer : GUIPiece
{
	public UISprite timerFillSprite;
	public Transform followPlayerPivot;
	public UIWidget alphaWidget;
	public Transform scaleNode;
  public UIWidget effectWidget;
public float maxAlpha = 0.25f;
	public GoEaseType alphaEaseType = GoEaseType.QuadOut;
	
	public float startScale = 2.0f;
	public GoEaseType scaleEaseType = GoEaseType.QuadOut;

	public Sound[] showSounds;
	public float showSoundDelay = 0.5f;
  public GameObject uiPickupEffect;

	protected override void OnShowing()
	{
		base.OnShowing();

		scaleNode.localScale = Vector3.one * startScale;
		alphaWidget.alpha = 0.0f;
    if (uiPickupEffect)
    {
        GUIUtils.Instantiate(uiPickupEffect, effectWidget, true, true);
    }
    Invoke("PlayShowSound", showSoundDelay);
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		CancelInvoke("PlayShowSound");
	}

	private void PlayShowSound()
	{
		SoundManager.Instance.PlayRandomSound(showSounds, SoundGroup.UI);
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		// The ratio is 0 at the start and 1 when OfferingTimer reaches offeringDuration. At 0.5
		// the fill is half drained.
		float timerRatio = TrickShotManager.Instance.OfferingTimer / TrickShotManager.Instance.offeringDuration;
		
		timerFillSprite.fillAmount = 1.0f - timerRatio;

		scaleNode.localScale = Vector3.one * Mathf.Lerp(startScale, 1.0f, GoTweenUtils.easeFunctionForType(scaleEaseType)(timerRatio, 0.0f, 1.0f, 1.0f));
		// Alpha uses the alpha ease and goes up to maxAlpha.
		alphaWidget.alpha = GoTweenUtils.easeFunctionForType(alphaEaseType)(timerRatio, 0.0f, maxAlpha, 1.0f);
	}

	/// <summary>
	/// Converts the player's world position into this piece's local space, and skips this when no
	/// player exists.
	/// </summary>
	protected void LateUpdate()
	{
		if(Player.Instance)
		{
			followPlayerPivot.localPosition = GUIUtils.WorldToLocalPosition(Player.Instance.transform.position, transform);
		}
	}
}
