/*
 * Turns a chain of transforms toward a world-space look direction received through MainCamera's
 * ModelLookAtUpdated event, and eases the effect in and out over EaseDuration. Awake records each
 * segment's reference axes at its base pose. OnModelLookAtUpdated stores a normalized direction
 * measured from the first segment. LateUpdate then either raises m_easeRatio and rebuilds each
 * segment's clamped yaw, pitch and optional roll, or lowers it and blends back to the animated
 * pose. Because it runs in LateUpdate, the look rotation is layered on top of the pose that
 * animation wrote this frame.
 */
using UnityEngine;

public class ModelLookNode : MonoBehaviour
{
    [System.Serializable]
    public class Segment
    {
        public Transform transform;
        public Transform[] slaveTransforms;
        public Vector3 baseLocalRotation = new Vector3(0, 0, 0);
        public Vector3 baseWorldRotation = new Vector3(-90, 90, 0);
        public FloatRange yawConstraint = new FloatRange(-30, 30);
        public FloatRange pitchConstraint = new FloatRange(-30, 30);
        public FloatRange rollConstraint = new FloatRange(-30, 30);
        public bool useRoll;

        // The following are constructed at runtime
        internal Quaternion baseLocalRotationQuat;
        /// <summary>
        /// World up, right and forward expressed in the segment's local space at the base pose.
        /// Right is the aiming axis: yaw and look strength are both measured against it.
        /// </summary>
        internal Vector3 referenceUpDir;
        internal Vector3 referenceRightDir;
        internal Vector3 referenceForwardDir;
        internal Quaternion filteredRotation;
        /// <summary>
        /// Last rotation written by UpdateSegment; SmoothResetSegment blends toward it while the
        /// look fades out.
        /// </summary>
        internal Quaternion lastLookAtRotation;
        internal float filteredLookStrength;
        
    };

    public Segment[] segments;
    public bool debugForceInit = false;

    /// <summary>
    /// Smoothing rate per second. At 60 fps the blend factor is about 8/60 = 0.13 per frame, and
    /// any frame of 0.125 s or longer reaches the target at once because Slerp and Lerp clamp t to
    /// 1.
    /// </summary>
    private float LookAtFilter = 8;
    private float LookStrengthOffset = 0.5f;
    /// <summary>
    /// Seconds of unscaled time for m_easeRatio to run fully from 0 to 1 or back.
    /// </summary>
    private const float EaseDuration = 0.35f;
    private const GoEaseType EaseType = GoEaseType.SineInOut;
    
    public bool IsLookAtEnabled
    {
        get; set;
    }

    private Vector3 m_lookDir;
    private bool m_hasLookDir;
    private bool m_snapNextUpdate;
    private float m_easeRatio;

    /// <summary>
    /// Overwrites the segment's world rotation with baseWorldRotation and then captures the world
    /// axes in that local frame. Calling it again discards whatever pose the transform had.
    /// </summary>
    void InitSegment(Segment segment)
    {
        segment.baseLocalRotationQuat = Quaternion.Euler(segment.baseLocalRotation);

        segment.transform.rotation = Quaternion.Euler(segment.baseWorldRotation);

        segment.referenceUpDir = segment.transform.InverseTransformDirection(Vector3.up);
        segment.referenceRightDir = segment.transform.InverseTransformDirection(Vector3.right);
        segment.referenceForwardDir = segment.transform.InverseTransformDirection(Vector3.forward);
    }

    void UpdateSegment(Segment segment)
    {
        // This frame's animated pose, kept as the blend source before the transform is reset
        // below.
        Quaternion lastRot = segment.transform.localRotation;

        // Measuring the look direction with the transform at its base local rotation keeps the
        // angles independent of the animated pose.
        segment.transform.localRotation = segment.baseLocalRotationQuat;

        Vector3 lookDirInParentSpace = segment.transform.InverseTransformDirection(m_lookDir);

        Quaternion rot = segment.baseLocalRotationQuat;

        // Calculate yaw angle
        float yawAngle = segment.yawConstraint.Clamp(GeometryUtils.AngleAroundAxis(segment.referenceRightDir, lookDirInParentSpace, segment.referenceUpDir));
        Quaternion yawRot = Quaternion.AngleAxis(yawAngle, segment.referenceUpDir);
        rot *= yawRot;

        // Calculate pitch angle
        float pitchAngle = segment.pitchConstraint.Clamp(GeometryUtils.AngleAroundAxis(yawRot * segment.referenceRightDir, lookDirInParentSpace, yawRot * segment.referenceForwardDir));
        rot *= Quaternion.AngleAxis(pitchAngle, segment.referenceForwardDir);

        if (segment.useRoll)
        {
            // Calculate roll angle
            Vector3 upDirInParentSpace = segment.transform.InverseTransformDirection(Vector3.up);
            float rollAngle = segment.rollConstraint.Clamp(GeometryUtils.AngleAroundAxis(segment.referenceUpDir, upDirInParentSpace, segment.referenceRightDir));
            rot *= Quaternion.AngleAxis(rollAngle, segment.referenceRightDir);
        }

        // For example, a target straight along the aim axis gives 0.5 + 1 = 1.5, capped to 1. One
        // at right angles gives 0.5. One straight behind gives -0.5, which the later Slerp treats
        // as 0, leaving the animated pose.
        float lookStrength = Mathf.Min(1, LookStrengthOffset + Vector3.Dot(segment.referenceRightDir, lookDirInParentSpace));

        // A snap writes the targets straight into the filtered state and skips both the ease and
        // the smoothing.
        if (m_snapNextUpdate)
        {
            segment.filteredRotation = rot;
            segment.filteredLookStrength = lookStrength;
        }
        else
        {
            // At m_easeRatio 0 the eased target is the animated pose, and at 1 it is the full look
            // rotation. The filter then chases it using unscaled time, so a zero time scale
            // doesn't freeze it.
            GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(EaseType);
            float ratio = easeFunc(m_easeRatio, 0, 1, 1);
            var easedRot = Quaternion.Slerp(lastRot, rot, ratio);
            segment.filteredRotation = Quaternion.Slerp(segment.filteredRotation, easedRot, Time.unscaledDeltaTime * LookAtFilter);
            segment.filteredLookStrength = Mathf.Lerp(segment.filteredLookStrength, lookStrength, Time.unscaledDeltaTime * LookAtFilter);
        }

        Quaternion filteredRot = segment.filteredRotation;
        // Below full strength the result is pulled back toward the animated pose; a strength of
        // 0.5 lands halfway.
        if (segment.filteredLookStrength < 1)
        {
            filteredRot = Quaternion.Slerp(lastRot, filteredRot, segment.filteredLookStrength);
        }

        segment.transform.localRotation = filteredRot;
        segment.lastLookAtRotation = filteredRot;

        // Slaves copy the local rotation, not the world rotation.
        foreach (Transform t in segment.slaveTransforms)
        {
            t.localRotation = filteredRot;
        }
    }

    /// <summary>
    /// Used while fading out. It blends from the current animated rotation toward the last look
    /// rotation by the eased ratio, so as m_easeRatio reaches 0 the segment ends on its animated
    /// pose.
    /// </summary>
    void SmoothResetSegment(Segment segment)
    {
        GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(EaseType);
        float ratio = easeFunc(m_easeRatio, 0, 1, 1);
        segment.filteredRotation = Quaternion.Slerp(segment.transform.localRotation, segment.lastLookAtRotation, ratio);
        segment.transform.localRotation = segment.filteredRotation;

        foreach (Transform t in segment.slaveTransforms)
        {
            t.localRotation = segment.filteredRotation;
        }
    }

    void OnModelLookAtUpdated(Vector3 lookAtPos, bool snap)
    {
        m_hasLookDir = true;

        // The direction is taken from the first segment, so segments must not be empty.
        m_lookDir = lookAtPos - segments[0].transform.position;
        m_lookDir.Normalize();
        
        // A snap applies the pose immediately instead of waiting for the next frame; that
        // LateUpdate call clears the flag again.
        if (snap)
        {
            m_snapNextUpdate = true;
            LateUpdate();
        }
    }

    void OnModelLookAtDisabled()
    {
        m_hasLookDir = false;
    }

    void Awake()
    {
        foreach (Segment segment in segments)
        {
            InitSegment(segment);
        }
    }

    void OnEnable()
    {
        IsLookAtEnabled = true;

        // Dropping the stored direction means nothing turns until a fresh target arrives, and the
        // ease restarts from 0.
        m_hasLookDir = false;
        m_easeRatio = 0;

        MainCamera.ModelLookAtUpdated += OnModelLookAtUpdated;
        MainCamera.ModelLookAtDisabled += OnModelLookAtDisabled;
    }

    void OnDisable()
    {
        MainCamera.ModelLookAtUpdated -= OnModelLookAtUpdated;
        MainCamera.ModelLookAtDisabled -= OnModelLookAtDisabled;
    }

    void LateUpdate()
    {
        if (!m_hasLookDir || !IsLookAtEnabled)
        {
            if (m_easeRatio > 0)
            {
                // Fade out. From 1 at 60 fps, each frame subtracts about 0.048, so it reaches 0 in
                // about 21 frames.
                m_easeRatio = Mathf.Max(0, m_easeRatio - Time.unscaledDeltaTime / EaseDuration);

                foreach (Segment segment in segments)
                {
                    SmoothResetSegment(segment);
                }
            }
        }
        else
        {
            if (m_snapNextUpdate)
            {
                m_easeRatio = 1;
            }
            else if (m_easeRatio < 1)
            {
                // A fade-in that starts from zero seeds the filter with the animated pose and zero
                // strength, so the look grows from the current pose rather than from a stale
                // rotation.
                if (m_easeRatio <= float.Epsilon)
                {
                    foreach( Segment segment in segments )
                    {
                        segment.filteredRotation = segment.transform.localRotation;
                        segment.filteredLookStrength = 0;
                    }
                }

                m_easeRatio = Mathf.Min(1, m_easeRatio + Time.unscaledDeltaTime / EaseDuration);
            }

            foreach( Segment segment in segments)
            {
                UpdateSegment(segment);
            }
        }

        // Cleared here so that a snap request lasts exactly one update.
        m_snapNextUpdate = false;

        // Editor aid: re-captures the base axes once, then clears itself.
        if (debugForceInit)
        {
            foreach (Segment segment in segments)
            {
                InitSegment(segment);
            }
            debugForceInit = false;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        foreach (Segment segment in segments)
        {
            // Draws a one-unit red line along each segment's base-pose -X direction.
            Gizmos.DrawLine(segment.transform.position, segment.transform.position + Quaternion.Euler(segment.baseWorldRotation) * -Vector3.right);
        }
    }
}
