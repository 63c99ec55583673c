/*
 * Places and projects the persistent main camera once per frame, using unscaled time so it keeps
 * running while game time is paused. UpdateAll runs in a fixed order. UpdateTarget lets the first
 * GUI screen that claims the camera write m_target, then adds shake, moves the audio listener and
 * camera, and sets the FOV. UpdatePerspective builds an off-centre projection from that FOV, the
 * target's centre and the flip scales. UpdateModelLookAt then reports a look-at point to
 * listeners. Snap and the location events force screens to finish their blends at once, and origin
 * shifts move every stored position so the view does not jump.
 */
using UnityEngine;
using System;

public class MainCamera : MonoBehaviour
{
    public static MainCamera Instance;

    public Vector2 frustumLimits = new Vector2(1200f, 900f);
    public FloatRange frustumDistance = new FloatRange(-100f, 1500f);
    public AudioListener audioListener;
    public CameraTransitionHelper transitionHelper;

    public float defaultFOV = 26.56f;
    public float maxFOV = 50f;
    public float minOffsetZ = -100f;

    /// <summary>
    /// The state the current screen writes each frame, passed by ref to
    /// GUIScreen.UpdateCameraTarget.
    /// </summary>
    private CameraTarget m_target = new CameraTarget();
    public Vector3 audioListenerOffset = new Vector3(0, 0, -10);

    [Header("Head look-at")]
    public float headLookAtOffset = -3f;

    public Camera skyCamera;

    private Camera m_camera;
    private float m_shakeTimer = 0.0f;
    private float m_shakeDuration = 1.0f;
    private float m_shakeMagnitude = 0.0f;
    private bool m_snapNextUpdate = false;

    private GUIScreen m_currentScreen = null;
    private float m_currentScreenElapsedTime = 0.0f;
    /// <summary>
    /// The starting target captured when the current screen took over; it is used as that screen's
    /// blend origin on later frames.
    /// </summary>
    private CameraTarget m_lastScreenTarget = new CameraTarget();
    /// <summary>
    /// Scratch copy handed to screens as their blend origin so they can't modify m_target or
    /// m_lastScreenTarget directly.
    /// </summary>
    private CameraTarget m_tempTarget = new CameraTarget();

    private Vector3 m_temporaryTargetOldPos;
    private Quaternion m_temporaryTargetOldRotation;

    public delegate void ModelLookAtUpdatedDelegate(Vector3 pos, bool snap);
    public static ModelLookAtUpdatedDelegate ModelLookAtUpdated;

    public delegate void ModelLookAtDisabledDelegate();
    public static ModelLookAtDisabledDelegate ModelLookAtDisabled;

    private bool m_enableModelLookAt;
    private Vector3 m_modelLookAtPos;
    private bool m_isModelLookAtFixed;

    private bool m_flipHorizontal;

    private bool m_flipVertical;

    public float flipTweenDuration = 1.0f;
    public GoEaseType flipTweenEaseType = GoEaseType.QuadInOut;

    private GoTween m_horizontalFlipTween;
    private GoTween m_verticalFlipTween;

    /// <summary>
    /// These are 1 for normal and -1 for mirrored, with values between them during a flip tween.
    /// They scale the projection in PerspectiveOffCenter.
    /// </summary>
    public float HPerspScale { get; set; }
    public float VPerspScale { get; set; }

    public bool FlipHorizontal
    {
        get { return m_flipHorizontal; }
        set
        {
            // Only a change starts a tween. Any running tween is destroyed first so two tweens
            // don't fight over the same property.
            if (value != m_flipHorizontal)
            {
                m_flipHorizontal = value;
                if (m_horizontalFlipTween != null) m_horizontalFlipTween.destroy();
                // The property is found by its name string, so renaming HPerspScale would break
                // the tween. The end value is absolute: -1 when flipped, 1 otherwise.
                m_horizontalFlipTween = new GoTween(this, flipTweenDuration, new GoTweenConfig().floatProp("HPerspScale", value ? -1 : 1, false).setEaseType(flipTweenEaseType));
                m_horizontalFlipTween.autoRemoveOnComplete = true;
                m_horizontalFlipTween.play();
                Go.addTween(m_horizontalFlipTween);
            }
        }
    }

    public bool FlipVertical
    {
        get { return m_flipVertical; }
        set
        {
            if (value != m_flipVertical)
            {
                m_flipVertical = value;
                if (m_verticalFlipTween != null) m_verticalFlipTween.destroy();
                m_verticalFlipTween = new GoTween(this, flipTweenDuration, new GoTweenConfig().floatProp("VPerspScale", value ? -1 : 1, false).setEaseType(flipTweenEaseType));
                m_verticalFlipTween.autoRemoveOnComplete = true;
                m_verticalFlipTween.play();
                Go.addTween(m_verticalFlipTween);
            }
        }
    }

    public bool RevertBackfacing
    {
        // Mirroring one axis reverses triangle winding, while mirroring both is a 180° rotation
        // that keeps it. So culling is inverted only when exactly one scale is negative.
        get { return HPerspScale < 0 ^ VPerspScale < 0; }
    }

    public bool IsDrawingEnabled
    {
        get { return m_camera.enabled; }
        set { m_camera.enabled = value; }
    }

    public bool IsAudioListenerEnabled
    {
        get { return audioListener.enabled; }
        set { audioListener.enabled = value; }
    }

    public bool IsStationary
    {
        // True when the camera is within about 0.316 units of the target's pos (squared distance
        // under 0.1). The target's offset is not included.
        get { return (m_target.pos - transform.position).sqrMagnitude < 0.1f; }
    }

    public bool EnableModelLookAt
    {
        get { return m_enableModelLookAt; }
        set
        {
            if (value != m_enableModelLookAt)
            {
                m_enableModelLookAt = value;
                
                // The disabled event fires only on a true-to-false change; enabling raises nothing
                // here.
                if (!m_enableModelLookAt)
                {
                    if (ModelLookAtDisabled != null)
                    {
                        ModelLookAtDisabled();
                    }
                }
            }
        }
    }

    public void SnapFlipHorizontal(bool state)
    {
        // Unlike the FlipHorizontal setter, this applies the flip immediately without tweening.
        if (m_horizontalFlipTween != null) m_horizontalFlipTween.destroy();
        m_flipHorizontal = state;
        HPerspScale = state ? -1 : 1;
    }

    public Vector3 ProjectScreenLookAtPos(Vector2 screenPos)
    {
        // The depth is the camera's distance to the player's look-at point plus headLookAtOffset.
        // With a distance of 50 and the default -3, the point is projected 47 units in front of
        // the camera.
        float lookAtDist = Vector3.Distance(Player.Instance.LookAtPos, transform.position);

        Vector3 screenPos3d = new Vector3(screenPos.x, screenPos.y, lookAtDist + headLookAtOffset);
        Vector3 worldPos = m_camera.ScreenToWorldPoint(screenPos3d);

        return worldPos;
    }

    public void SetModelLookAtFixed(Vector3 worldPos)
    {
        m_modelLookAtPos = worldPos;
        m_isModelLookAtFixed = true;
    }

    public void ClearModelLookAtFixed()
    {
        m_isModelLookAtFixed = false;
    }

    public float GetSmoothedAltitude()
    {
        Vector3 camPos = transform.position;
        float altitude = camPos.y - Terrain.Instance.GetSmoothedHeight(camPos.x);
        return altitude;
    }

    public void GetMaximumWorldWidth(float posZ, out float leftWidth, out float rightWidth)
    {
        // The horizontal half-angle is approximated by scaling the vertical half-angle by the
        // aspect ratio. Distance is measured from minOffsetZ, the furthest back the camera may go.
        // For example, maxFOV 50, aspect 1.6, posZ 0 and minOffsetZ -100 give tan(40°) × 100 ≈
        // 83.9, so leftWidth is 83 and rightWidth is 84.
        float maxFOVRads = maxFOV * 0.5f * m_camera.aspect * Mathf.Deg2Rad;
        float distFromCamera = posZ - minOffsetZ;
        float renderedWidth = Mathf.Tan(maxFOVRads) * distFromCamera;
        leftWidth = Mathf.Floor(renderedWidth);
        rightWidth = Mathf.Ceil(renderedWidth);
    }

    public float GetMaximumWorldHeight(float posZ)
    {
        float maxFOVRads = maxFOV * 0.5f * Mathf.Deg2Rad;
        float distFromCamera = posZ - minOffsetZ;
        // Uses the same half-angle and distance as the width. With maxFOV 50 at posZ 0, tan(25°) ×
        // 100 ≈ 46.6, which rounds up to 47.
        float renderedHeight = Mathf.Tan(maxFOVRads) * distFromCamera;
        return Mathf.Ceil(renderedHeight);
    }

    public float GetFarPlaneWidth()
    {
        // Based on maxFOV rather than the current FOV, so the result doesn't change with zoom or
        // fovScale.
        return Mathf.Tan(maxFOV * Mathf.Deg2Rad * 0.5f) * m_camera.farClipPlane * 4.0f * m_camera.aspect;
    }

    public int GetCameraLeftPosX(float posZ)
    {
        float distFromCamera = posZ - transform.position.z;
        // When flipped horizontally, the mirrored projection puts viewport x = 1 on the world's
        // left. Rounding down here, and up in the right-hand version, widens the span outward.
        return Mathf.FloorToInt(m_camera.ViewportToWorldPoint(new Vector3(FlipHorizontal ? 1 : 0, 0, distFromCamera)).x);
    }

    public int GetCameraRightPosX(float posZ)
    {
        float distFromCamera = posZ - transform.position.z;
        return Mathf.CeilToInt(m_camera.ViewportToWorldPoint(new Vector3(FlipHorizontal ? 0 : 1, 0, distFromCamera)).x);
    }

    public void Snap()
    {
        m_shakeTimer = 0;
        m_shakeMagnitude = 0;
        m_snapNextUpdate = true;
        // Runs a full update right away with zero delta time. The snap flag makes the screens
        // receive float.MaxValue as elapsed time, so their blends finish in this call. UpdateAll
        // clears the flag afterwards.
        UpdateAll(0);
    }

    public void Shake(float duration, float magnitude)
    {
        //only overwrite the current shake if it's higher magnitude
        float currentMagnitude = m_shakeMagnitude * (m_shakeTimer / m_shakeDuration);
        if (magnitude > currentMagnitude)
        {
            m_shakeTimer = m_shakeDuration = duration;
            m_shakeMagnitude = magnitude;
        }
    }

    public void SnapToTemporaryTarget(CameraTarget target)
    {
        // The old transform is saved so RevertFromTemporaryTarget can restore it. The next
        // LateUpdate repositions the camera from m_target in any case.
        m_temporaryTargetOldPos = transform.position;
        m_temporaryTargetOldRotation = transform.rotation;

        Vector3 partPos = target.pos;
        partPos += target.offset;

        // Unlike UpdateTarget, there is no shake and no minOffsetZ clamp here.
        transform.position = partPos;
        transform.rotation = Quaternion.Euler(target.rotation);

        UpdatePerspective(target);
        UpdateModelLookAt(true);
    }

    public void RevertFromTemporaryTarget()
    {
        // Rebuilds the projection from m_target because SnapToTemporaryTarget replaced it with the
        // temporary target's.
        UpdatePerspective(m_target);
        transform.position = m_temporaryTargetOldPos;
        transform.rotation = m_temporaryTargetOldRotation;
    }

    private void UpdateShakeOffset(float deltaTime, out Vector3 shakeOffset)
    {
        shakeOffset = Vector3.zero;
        if (m_shakeTimer > 0.0f)
        {
            if (GUIScreenManager.CurrentScreen == null || GUIScreenManager.CurrentScreen.UseCameraShake())
            {
                // Scaling by deltaTime × 60 makes the amount equal to magnitude × remaining ratio
                // at 60 fps. For example, magnitude 1 with half the time left gives ±0.5 on x and
                // y.
                float shakeAmount = m_shakeMagnitude * (m_shakeTimer / m_shakeDuration) * deltaTime * 60.0f;
                shakeOffset.x = UnityEngine.Random.Range(-shakeAmount, shakeAmount);
                shakeOffset.y = UnityEngine.Random.Range(-shakeAmount, shakeAmount);
            }

            // The timer runs down even when the current screen suppresses shake, so suppressed
            // shakes still expire.
            m_shakeTimer -= deltaTime;
        }
    }

    private void UpdateTarget(float deltaTime)
    {
        //update the screen target
        m_currentScreenElapsedTime += deltaTime;
        // Screens are asked in index order and the first that returns true owns the camera this
        // frame. If none claims it, m_target keeps last frame's values.
        for (int i = 0; i < GUIScreenManager.ScreenCount; ++i)
        {
            GUIScreen screen = GUIScreenManager.GetScreen(i);
            float screenElapsedTime;

            // A screen not yet in control starts from the camera's current target with elapsed
            // time 0. The controlling screen keeps blending from the target saved when it took
            // over, using the accumulated time.
            if (screen != m_currentScreen)
            {
                screenElapsedTime = 0;
                m_tempTarget.Copy(m_target);
            }
            else
            {
                screenElapsedTime = m_currentScreenElapsedTime;
                m_tempTarget.Copy(m_lastScreenTarget);
            }

            if (m_snapNextUpdate)
            {
                screenElapsedTime = float.MaxValue;
            }

            if (screen.UpdateCameraTarget(deltaTime, screenElapsedTime, m_tempTarget, ref m_target))
            {
                if (screen != m_currentScreen)
                {
                    // On a handover the new screen's start state is saved. The stored elapsed time
                    // resets to this call's value, which is 0, or float.MaxValue during a snap.
                    m_currentScreen = screen;
                    m_lastScreenTarget.Copy(m_tempTarget);
                }

                m_currentScreenElapsedTime = screenElapsedTime;
                break;
            }
        }

        Vector3 shakeOffset;
        UpdateShakeOffset(deltaTime, out shakeOffset);

        Vector3 audioListenerPos = m_target.pos + m_target.offset + audioListenerOffset;
        // The listener follows the target without shake, and its z is fixed at
        // audioListenerOffset.z rather than following the camera's depth.
        audioListenerPos.z = audioListenerOffset.z;
        audioListener.transform.position = audioListenerPos;

        Vector3 partPos = m_target.pos;
        partPos += shakeOffset;
        partPos += m_target.offset;

        // This keeps the camera from going further back than minOffsetZ. For example, pos.z 0 with
        // offset.z -150 is clamped to -100.
        if (partPos.z < minOffsetZ)
        {
            partPos.z = minOffsetZ;
        }

        Quaternion partRot = Quaternion.Euler(m_target.rotation);

        transform.position = partPos;
        transform.rotation = partRot;

        // For example, a fovScale of 2 gives 53.12°, which is capped at the default maxFOV of 50.
        // UpdatePerspective reads this FOV afterwards.
        GetComponent<Camera>().fieldOfView = Mathf.Min(maxFOV, defaultFOV * m_target.fovScale);
    }
    
    private void UpdatePerspective(CameraTarget target)
    {
        //get the width and height of the near plane, depending on the field of view
        var height = 2*GetComponent<Camera>().nearClipPlane * Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
        var width = height * GetComponent<Camera>().aspect;

        // The near-plane rectangle is split around the target centre. At x = 0.5 it runs from -w/2
        // to w/2. At x = 0.25 it runs from -0.25w to 0.75w, which shifts the image without turning
        // the camera.
        var left = width * -target.centre.x;
        var right = width * (1.0f - target.centre.x);
        var bottom = height * -target.centre.y;
        var top = height * (1.0f - target.centre.y);
        
        //build the projection matrix
        GetComponent<Camera>().projectionMatrix =
        PerspectiveOffCenter(left, right, bottom, top,
            GetComponent<Camera>().nearClipPlane, GetComponent<Camera>().farClipPlane, HPerspScale, VPerspScale);
    }

    private void UpdateModelLookAt(bool snap)
    {
        if (!EnableModelLookAt) return;

        Camera camera = m_camera;
        // The UI camera is used when the current screen asks for it.
        if (GUIScreenManager.CurrentScreen.ShouldLookAtUICamera)
        {
            camera = GUIScreenManager.Instance.uiCamera.cachedCamera;
        }

        // Without a fixed point, the reported position is the chosen camera's position.
        if (!m_isModelLookAtFixed)
        {
            m_modelLookAtPos = camera.transform.position;
        }

        if (ModelLookAtUpdated != null)
        {
            ModelLookAtUpdated(m_modelLookAtPos, snap);
        }
    }

    private void UpdateAll(float deltaTime)
    {
        // The order matters: UpdatePerspective reads the FOV set by UpdateTarget, and the look-at
        // uses the camera position it just set. The snap flag is cleared only after all three
        // steps have seen it.
        UpdateTarget(deltaTime);
        UpdatePerspective(m_target);
        UpdateModelLookAt(m_snapNextUpdate);
        m_snapNextUpdate = false;
    }

    //Generate an off axis perspective projection matrix
    // rather than relying on the fov and aspect, we supply the near plane bounds and distance explicitly.
    // this is useful for shifting the perspective independent of the camera's facing direction, which is
    // necessary in title/menu screens where we don't want the part moving anywhere but the camera must
    // still be able to move around
    private static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far, 
        float horizontalScale, float verticalScale)
    {
        // These are the standard off-centre frustum terms. A scale of -1 negates x and a, which
        // mirrors clip-space x and flips the image horizontally. The vertical scale does the same
        // for y and b.
        float x = (2.0f * near) / (right - left);
        float y = (2.0f * near) / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;

        x *= horizontalScale;
        a *= horizontalScale;
        y *= verticalScale;
        b *= verticalScale;

        var m = new Matrix4x4
        {
            [0, 0] = x,
            [0, 1] = 0f,
            [0, 2] = a,
            [0, 3] = 0f,
            [1, 0] = 0f,
            [1, 1] = y,
            [1, 2] = b,
            [1, 3] = 0f,
            [2, 0] = 0f,
            [2, 1] = 0f,
            [2, 2] = c,
            [2, 3] = d,
            [3, 0] = 0f,
            [3, 1] = 0f,
            [3, 2] = e,
            [3, 3] = 0f
        };
        return m;
    }

    void OnPreRender()
    {
        // Culling is inverted only while this camera renders, and OnPostRender resets it so other
        // cameras draw normally.
        GL.invertCulling = RevertBackfacing;
    }

    void OnPostRender()
    {
        GL.invertCulling = false;
    }

    void OnLocationLoaded()
    {
        // A new location starts from the origin with no shake. The snap makes screens jump
        // straight to their final framing on the next update.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        m_shakeTimer = 0f;
        m_shakeMagnitude = 0f;
        m_snapNextUpdate = true;
    }

    void OnLocationOriginChanged(Vector3 offset)
    {
        // Every stored world position moves by the same offset, so in-progress blends and saved
        // transforms stay consistent after the origin moves.
        transform.position += offset;
        m_target.pos += offset;
        m_lastScreenTarget.pos += offset;
        m_tempTarget.pos += offset;
        m_temporaryTargetOldPos += offset;
        m_modelLookAtPos += offset;
    }

    void OnLocationPostOriginChanged()
    {
        Snap();
    }

    void Awake()
    {
        Instance = this;
        Location.Loaded += OnLocationLoaded;
        Location.OriginChanged += OnLocationOriginChanged;
        Location.PostOriginChanged += OnLocationPostOriginChanged;

        // The camera persists across scene loads, and Instance keeps pointing at it.
        DontDestroyOnLoad(gameObject);

        m_camera = GetComponent<Camera>();
        // The camera doesn't clear, so it draws over whatever is already in the frame buffer.
        m_camera.clearFlags = CameraClearFlags.Nothing;
        
        HPerspScale = 1;
        VPerspScale = 1;

        m_enableModelLookAt = false;
        m_isModelLookAtFixed = false;
    }

    void LateUpdate()
    {
        // Unscaled time keeps camera blends and shake running when Time.timeScale is 0.
        float deltaTime = Time.unscaledDeltaTime;
        UpdateAll(deltaTime);
    }

    void OnDrawGizmosSelected()
    {
    }
}
