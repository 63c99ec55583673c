/*
 * Turns raw touches into momentum-driven values for single drag, multi-finger drag, pinch zoom and
 * twist rotation, each held in a MomentumScalar. Each Update, unless a controller scheme is
 * active, UpdateTouches collects the touch positions and derives their center, spread and angle.
 * It feeds frame-to-frame changes, scaled by sensitivity over screen height, into the scalars, and
 * then each scalar gets its pressed state and its own Update. Changes are applied only on stable
 * frames, where the touch count is unchanged and no touch began or ended, so fingers landing or
 * lifting cause no jumps. Named DragSettings let callers switch which drag scalars respond.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUITouchInteraction : MonoBehaviour
{
    /// <summary>
    /// A named pair of drag scalars with their sensitivities; ApplyDragSettings chooses one by
    /// name.
    /// </summary>
    [Serializable]
    public class DragSettings
    {
        public string   name;

        public MomentumScalar dragX;
        public MomentumScalar dragY;

        /// <summary>
        /// When false, the single drag moves only while exactly one finger is down.
        /// </summary>
        public bool     allowMultipleTouches = false;
        public float    dragSensitivityX = 1.0f;
        public float    dragSensitivityY = 1.0f;
    }

    public MomentumScalar multiDragX;
    public MomentumScalar multiDragY;
    public MomentumScalar zoom;

    [Tooltip("Does this interaction require it to be pressed directly? Set to false if buttons may obscure it")]
    public bool requireOnPress = true;

    [Header("Single touch drag")]
    public List<DragSettings> dragSettings = new List<DragSettings>();

    [Header("Multi touch drag")]
    public bool     allowMultiDrag              = true;
    public float    multiDragSensitivityX       = 1.0f;
    public float    multiDragSensitivityY       = 1.0f;

    [Header("Zoom")]
    public bool     allowZoom                   = true;
    public float    zoomSensitivity             = 1.0f;

    [Header("Rotate")]
    public bool     allowRotate = false;
    public MomentumScalar rotate;


    /// <summary>
    /// Invoked from OnPress with the new pressed state.
    /// </summary>
    public Action<bool>             Pressed;
    bool                            m_isPressed;
    /// <summary>
    /// Stays false until a frame has the same touch count as the previous one and no touch that
    /// began or ended; no changes are applied while it is false.
    /// </summary>
    bool                            m_isTouchDataStable = false;

    List<Vector2>                   m_touches           = new List<Vector2>();
    Vector2                         m_lastTouchCenter   = Vector2.zero;
    float                           m_lastTouchCenterDist = 0.0f;
    /// <summary>
    /// float.MaxValue marks that there is no previous angle, so the first multi-touch frame only
    /// records an angle.
    /// </summary>
    float                           m_lastTouchRotation = float.MaxValue;

    DragSettings                    m_currentDragSettings = null;

    public DragSettings CurrentDragSettings { get { return m_currentDragSettings; } }
    /// <summary>
    /// Reads through CurrentDragSettings, which Reset sets to the first entry.
    /// </summary>
    public MomentumScalar DragX { get { return CurrentDragSettings.dragX; } }
    public MomentumScalar DragY { get { return CurrentDragSettings.dragY; } }
    public bool IsPressed
    {
        get { return m_isPressed; }
        // Setting this from outside also marks the touch data unstable, so the next frame sets a
        // new baseline instead of applying a change.
        set {
            m_isPressed = value;
            m_isTouchDataStable = false;
        }
    }
    public bool IsHeld { get { return m_isPressed && m_isTouchDataStable; } }
    public Vector2 LastTouchCenter { get { return m_lastTouchCenter; } }

    public void ApplyDragSettings(string name)
    {
        // The first entry with a matching name wins; if none matches, the current settings stay as
        // they were.
        DragSettings newSettings = dragSettings.Find((DragSettings s) => {
            return s.name == name;
        });
        if (newSettings != null) {
            m_currentDragSettings = newSettings;
        }
        else {
            Log.Error("Couldn't find drag settings called {0}", name);
        }
    }

    /// <summary>
    /// Resets only the current settings' scalars; other DragSettings keep their values.
    /// </summary>
    public void ResetDrag(float xVal, float yVal)
    {
        if (m_currentDragSettings != null) {
            m_currentDragSettings.dragX.Reset(xVal);
            m_currentDragSettings.dragY.Reset(yVal);
        }
    }

    public void Reset()
    {
        // Needs at least one entry: with an empty list, indexing throws
        // ArgumentOutOfRangeException, and Awake reaches this.
        m_currentDragSettings = dragSettings[0];
        foreach (DragSettings dragSetting in dragSettings) {
            dragSetting.dragX.Reset();
            dragSetting.dragY.Reset();
        }
        if (allowMultiDrag) {
            multiDragX.Reset();
            multiDragY.Reset();
        }
        if (allowZoom) {
            zoom.Reset();
        }
        if (allowRotate) {
            rotate.Reset();
        }

        ResetMultiTouchState();
    }

    void OnPress(bool pressed)
    {
        m_isPressed = pressed;
        m_isTouchDataStable = false;
        if (Pressed != null) {
            Pressed(pressed);
        }
    }

    void UpdateTouches()
    {
        int prevTouchCount = m_touches.Count;
        m_touches.Clear();

        // With requireOnPress false, touches are read even when the press began on another widget,
        // such as a button lying over this area.
        if (!m_isPressed && requireOnPress) {
            ResetMultiTouchState();
            return;
        }

        m_isTouchDataStable = true;
        for (int pointerIndex = 0; pointerIndex < Input.touchCount; pointerIndex++) {
            Touch touch = Input.GetTouch(pointerIndex);
            m_touches.Add(touch.position);

            // A touch that begins or ends makes the center jump, so that frame only sets a new
            // baseline.
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
                m_isTouchDataStable = false;
            }
        }
        // A change in count catches fingers added or removed between frames whose phases were
        // never seen.
        if (prevTouchCount != m_touches.Count) {
            m_isTouchDataStable = false;
        }

        // Find the center position
        Vector2 centerPos = Vector2.zero;
        if (m_touches.Count > 0) {
            m_touches.ForEach((Vector2 t) => { centerPos += t; });
            // Average position, e.g. touches at (100,200) and (300,400) give a center of
            // (200,300).
            centerPos /= m_touches.Count;

            if (m_isTouchDataStable) {
                if (m_currentDragSettings != null) {
                    // Drag
                    if (m_touches.Count == 1 || m_currentDragSettings.allowMultipleTouches) {
                        // Dividing by Screen.height keeps the drag independent of resolution: 108
                        // px of movement on a 1080 px high screen at sensitivity 1 gives a drag of
                        // 0.1.
                        m_currentDragSettings.dragX.Drag((centerPos.x - m_lastTouchCenter.x) * (m_currentDragSettings.dragSensitivityX / Screen.height));
                        m_currentDragSettings.dragY.Drag((centerPos.y - m_lastTouchCenter.y) * (m_currentDragSettings.dragSensitivityY / Screen.height));
                    }
                }

                // Multi drag
                if (allowMultiDrag) {
                    if (m_touches.Count > 1 && allowMultiDrag) {
                        multiDragX.Drag((centerPos.x - m_lastTouchCenter.x) * (multiDragSensitivityX / Screen.height));
                        multiDragY.Drag((centerPos.y - m_lastTouchCenter.y) * (multiDragSensitivityY / Screen.height));
                    }
                }

                // Zoom
                if (allowZoom) {
                    if (m_touches.Count > 1) {
                        float distanceToCenterPos = 0.0f;
                        // The spread is the mean distance to the center. For example, two fingers
                        // 200 px apart give 100; if that grows to 150 on a 1000 px high screen at
                        // sensitivity 1, zoom.Drag receives 0.05.
                        m_touches.ForEach((Vector2 t) => { distanceToCenterPos += (t - centerPos).magnitude; });
                        distanceToCenterPos /= m_touches.Count;
                        // Zero means there is no baseline yet, so the first two-finger frame only
                        // records the spread.
                        if (m_lastTouchCenterDist != 0.0f) {
                            float deltaDist = distanceToCenterPos - m_lastTouchCenterDist;
                            float deltaT = (deltaDist * zoomSensitivity) / Screen.height;
                            zoom.Drag(deltaT);
                        }
                        m_lastTouchCenterDist = distanceToCenterPos;
                    }
                    else {
                        m_lastTouchCenterDist = 0.0f;
                    }
                }

                // Rotate
                if (allowRotate) {
                    if (m_touches.Count > 1) {
                        float touchRotation = 0.0f;
                        foreach(Vector2 touch in m_touches) {
                            Vector3 touchDir = (touch - centerPos).normalized;
                            float touchAngle = Mathf.Atan2(touchDir.y, touchDir.x) * Mathf.Rad2Deg;
                            // Folds each angle into (0,180] so that opposite fingers agree. For
                            // example, fingers to the right and left of the center give 0 and 180,
                            // and the 0 becomes 180.
                            if (touchAngle <= 0.0f) {
                                touchAngle += 180.0f;
                            }
                            touchRotation += touchAngle;
                        }
                        touchRotation /= m_touches.Count;

                        float totalTouchRotation = touchRotation;
                        // A jump of more than 90 degrees is treated as crossing the fold. For
                        // example, last 175 and now 5: 5 + 180 = 185, so DeltaAngle(175,185) gives
                        // 10 instead of -170.
                        if (m_lastTouchRotation != float.MaxValue && Mathf.Abs(touchRotation - m_lastTouchRotation) > 90.0f) {
                            totalTouchRotation += 180.0f;
                        }
                        touchRotation = totalTouchRotation;

                        if (m_lastTouchRotation != float.MaxValue) {
                            // The sign is flipped, so a rising angle (a counterclockwise twist)
                            // moves rotate negative.
                            rotate.Drag(-Mathf.DeltaAngle(m_lastTouchRotation, touchRotation));
                        }
                        m_lastTouchRotation = touchRotation;

                    }
                    else {
                        m_lastTouchRotation = float.MaxValue;
                    }
                }
            }
            else {
                ResetMultiTouchState();
            }
        }
        else {
            ResetMultiTouchState();
        }

        // The center is stored even on unstable or empty frames, so the next stable frame measures
        // from where the fingers are now.
        m_lastTouchCenter = centerPos;
    }

    void ResetMultiTouchState()
    {
        m_lastTouchCenterDist = 0.0f;
        m_lastTouchRotation = float.MaxValue;
    }
    
    void Update()
    {
        // Controller messes with the touch input for control navigation
        if (UICamera.currentScheme != UICamera.ControlScheme.Controller) {
            UpdateTouches();

            if (m_currentDragSettings != null) {
                // Pressed state follows the finger count: one or more for single drag, zoom and
                // rotate, two or more for multi drag.
                m_currentDragSettings.dragX.SetIsPressed(m_touches.Count >= 1);
                m_currentDragSettings.dragX.Update();
                m_currentDragSettings.dragY.SetIsPressed(m_touches.Count >= 1);
                m_currentDragSettings.dragY.Update();
            }

            if (allowMultiDrag) {
                multiDragX.SetIsPressed(m_touches.Count >= 2);
                multiDragX.Update();
                multiDragY.SetIsPressed(m_touches.Count >= 2);
                multiDragY.Update();
            }

            if (allowZoom) {
                zoom.SetIsPressed(m_touches.Count >= 1);
                zoom.Update();
            }
            if (allowRotate) {
                rotate.SetIsPressed(m_touches.Count >= 1);
                rotate.Update();
            }
        }
    }
    
    void Awake()
    {
        Reset();
    }
}
