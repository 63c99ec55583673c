/*
 * Displays a trick-shot screenshot. ShowPhoto releases any previous image, loads the new one, and
 * tweens the pivot from a reset pose to the small or large node and scale. A small photo waits
 * photoShowHoldDurationSmall and then hides itself; a large one stays until HidePhoto is called.
 * HidePhoto spins and shrinks the photo toward the hide node, then hides the piece, whose OnHiding
 * releases the image.
 */
using UnityEngine;

public class GUIPiece_GameTrickShotPhoto : GUIPiece
{
    public float photoShowTransitionDuration = 0.5f;
    public float photoShowHoldDurationSmall = 1.0f;
    public float photoHideTransitionDuration = 0.5f;
    public float photoShowScaleSmall = 0.35f;
    public float photoShowScaleLarge = 0.8f;
    public float photoHideScale = 0.1f;

    public GameObject photoPivot;
    public HoverRotate photoHover;
    public UITexture photo;

    public Transform photoShowNodeSmall;
    public Transform photoShowNodeLarge;
    public Transform photoHideNode;

    public FloatRange photoSpinSpeed;

    public Sound photoHideSound;

    private bool m_isLargePhoto;
    private bool m_isHidingPhoto;
    private float m_spinStartTime;
    private float m_spinSpeed;

    /// <summary>
    /// -1 means no image is loaded. UnloadPhoto releases an image only when this is set.
    /// </summary>
    private int m_screenshotId = -1;

    public void ShowPhoto(int screenshotId, bool isLargePhoto)
    {
        UnloadPhoto();

        Show(string.Empty);

        m_isLargePhoto = isLargePhoto;
        m_isHidingPhoto = false;

		m_screenshotId = screenshotId;

		Singleton<ScreenshotManager>.Instance.LoadImage(photo, m_screenshotId);
        photoHover.enabled = false;
        photoHover.transform.localPosition = Vector3.zero;
        photoHover.transform.localRotation = Quaternion.identity;
        photoPivot.transform.localPosition = Vector3.zero;
        photoPivot.transform.localRotation = Quaternion.identity;
        photoPivot.transform.localScale = Vector3.one;

        // Kills any show or hide tween left over from an earlier photo before the new one starts.
        Go.killAllTweensWithTarget(photoPivot.transform);
        Go.to(photoPivot.transform,
            photoShowTransitionDuration,
            new GoTweenConfig()
            .position(isLargePhoto ? photoShowNodeLarge.position : photoShowNodeSmall.position, false)
            .scale(isLargePhoto ? photoShowScaleLarge : photoShowScaleSmall, false)
            .setEaseType(GoEaseType.QuadOut)
            .onComplete(OnShowTransitionComplete));
    }

    private void OnShowTransitionComplete(AbstractGoTween tween)
    {
        photoHover.enabled = true;

        if(!m_isLargePhoto)
        {
            // A tween whose config holds only onComplete acts as a plain timer for the hold
            // duration.
            Go.to(photoPivot.transform, photoShowHoldDurationSmall, new GoTweenConfig().onComplete(OnShowHoldComplete));
        }
    }

    private void OnShowHoldComplete(AbstractGoTween tween)
    {
        HidePhoto();
    }

    public void HidePhoto()
    {
        // Stops a second call, from the hold timer or from outside, from restarting the spin or
        // replaying the sound.
        if(m_isHidingPhoto)
        {
            return;
        }

        m_isHidingPhoto = true;

        m_spinStartTime = Time.realtimeSinceStartup;
        m_spinSpeed = photoSpinSpeed.GetRandomValue();

        // Random.Range with int arguments excludes its upper bound, so this yields 0 or 1 and
        // flips the spin half the time.
        if(UnityEngine.Random.Range(0, 2) == 1)
        {
            m_spinSpeed = -m_spinSpeed;
        }

        SoundManager.Instance.PlaySound(photoHideSound, SoundGroup.UI);
        Go.to(photoPivot.transform,
            photoHideTransitionDuration,
            new GoTweenConfig()
            .position(photoHideNode.position, false)
            .scale(photoHideScale, false)
            .setEaseType(GoEaseType.QuadIn)
            .onComplete(OnHidePhotoComplete));
    }

    private void OnHidePhotoComplete(AbstractGoTween tween)
    {
        Hide();
    }

	private void UnloadPhoto()
	{
		if (m_screenshotId != -1)
		{
			Singleton<ScreenshotManager>.Instance.UnloadImage(photo, m_screenshotId);
			m_screenshotId = -1;
		}
	}

    protected override void OnHiding()
    {
        UnloadPhoto();
    }

    protected override void OnUpdate()
    {
        if(m_isHidingPhoto)
        {
            // The angle grows linearly in real time since the hide began; a speed of 360 gives one
            // turn per second, whatever Time.timeScale is.
            photoPivot.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_spinSpeed * (Time.realtimeSinceStartup - m_spinStartTime));
        }
    }
}
