/*
 * Holds camera tuning values and per-situation presets, plus the camera state that blends between
 * them. CameraTarget is the full camera state: a world position plus offset, viewport centre,
 * Euler rotation, zoom and FOV scale. CameraTargetSettings holds the same fields without a
 * position, so a preset can reshape the framing while the followed point stays where it is. A
 * target can move toward another target or a preset in three ways: instantly, by a
 * frame-rate-scaled filter, or by an eased blend over a fixed time.
 */
using UnityEngine;

/// <summary>
/// Inspector-only container of tuning values and named presets; the shown code just declares the
/// fields.
/// </summary>
public class CameraSettings : MonoBehaviour
{
    //down point corresponding to to the the lowest point in the terrain
    public float terrainHeightMin = 0.0f;
    //helps figure out the location of the max height by generating a collider to ignore geometry
    public LayerMask terrainHeightLayerMask;
    //controls the distance over which the start position of the camera is made to match the look at posiiton
    public FloatRange introDistanceTransition;
    /// <summary>
    /// Each preset supplies offset, centre, rotation, zoom and fovScale. None of them carries a
    /// position.
    /// </summary>
    public CameraTargetSettings loading;
    public CameraTargetSettings groundIntro;
    public CameraTargetSettings groundThreatClose;
    public CameraTargetSettings groundThreatFar;
    public CameraTargetSettings airIntro;
    public CameraTargetSettings airThreatClose;
    public CameraTargetSettings airThreatFar;
    public CameraTargetSettings threat;

    public float lookAheadDistance = 15f;
    public float lookAheadCollisionRadius = 0.5f;
    public float lookAheadTime = 1f;
    public int lookAheadSamples = 3;
    public float lookAheadHeightStartRatio = 0.5f;
    public float heightAboveFloorFilter = 4f;

    public float terrainHeightMax = 50f;

    public float threatCloseDistance = 20f;
    public float threatFarDistance = 100f;
    public float threatDistanceFilter = 4.0f;

}

/// <summary>
/// Plain data object describing where the camera should be; the camera is placed at pos + offset.
/// </summary>
public class CameraTarget
{
    public Vector3 pos;
    public Vector3 offset;
    /// <summary>
    /// Viewport point, from 0 to 1 on each axis, where the projection centre sits; (0.5, 0.5) gives
    /// a symmetric frustum.
    /// </summary>
    public Vector2 centre = new Vector2(0.5f, 0.5f);
    public Vector3 rotation;
    public float zoom = 1.0f;
    public float fovScale = 1.0f;

    public void Copy(CameraTarget other)
    {
        pos = other.pos;
        offset = other.offset;
        centre = other.centre;
        rotation = other.rotation;
        zoom = other.zoom;
        fovScale = other.fovScale;
    }

    /// <summary>
    /// The ease function is called with a start of 0, a change of 1 and a duration of totalTime, so
    /// it returns the eased fraction of the blend. Clamping elapsedTime means later calls keep
    /// returning the end value. Because LerpTo clamps t, an overshooting ease cannot push past the
    /// other target.
    /// </summary>
    public void EaseTo(CameraTarget other, GoEaseType easeType, float elapsedTime, float totalTime)
    {
        GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeType);
        float d = easeFunc(Mathf.Min(elapsedTime, totalTime), 0.0f, 1.0f, totalTime);

        LerpTo(other, d);
    }

    /// <summary>
    /// Each call moves the fields a fraction t of the remaining gap, with t clamped to [0, 1]. For
    /// example, with zoom 1, other.zoom 3 and t 0.25, zoom becomes 1.5. Repeated calls approach the
    /// other target but only reach it at t = 1.
    /// </summary>
    public void LerpTo(CameraTarget other, float t)
    {
        pos = Vector3.Lerp(pos, other.pos, t);
        offset = Vector3.Lerp(offset, other.offset, t);
        centre = Vector2.Lerp(centre, other.centre, t);
        rotation = Vector3.Lerp(rotation, other.rotation, t);
        zoom = Mathf.Lerp(zoom, other.zoom, t);
        fovScale = Mathf.Lerp(fovScale, other.fovScale, t);
    }

    /// <summary>
    /// Instant version of the settings blends; pos is left unchanged.
    /// </summary>
    public void ApplySettings(CameraTargetSettings settings)
    {
        offset = settings.offset;
        centre = settings.centre;
        rotation = settings.rotation;
        zoom = settings.zoom;
        fovScale = settings.fovScale;
    }

    /// <summary>
    /// Gives a frame-rate-dependent exponential approach. With filter 4 and deltaTime 1/60, t is
    /// about 0.067, so roughly 6.7% of the remaining gap closes each frame. Once filter × deltaTime
    /// reaches 1, the lerp clamps and the target jumps straight to the preset.
    /// </summary>
    public void FilterToSettings(CameraTargetSettings settings, float filter)
    {
        LerpToSettings(settings, filter * Time.deltaTime);
    }

    public void EaseToSettings(CameraTargetSettings settings, GoEaseType easeType, float elapsedTime, float totalTime)
    {
        GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeType);
        float d = easeFunc(Mathf.Min(elapsedTime, totalTime), 0.0f, 1.0f, totalTime);

        LerpToSettings(settings, d);
    }

    public void LerpToSettings(CameraTargetSettings settings, float t)
    {
        offset = Vector3.Lerp(offset, settings.offset, t);
        centre = Vector2.Lerp(centre, settings.centre, t);
        rotation = Vector3.Lerp(rotation, settings.rotation, t);
        zoom = Mathf.Lerp(zoom, settings.zoom, t);
        fovScale = Mathf.Lerp(fovScale, settings.fovScale, t);
    }
}

/// <summary>
/// Serializable so presets appear and can be edited as fields on CameraSettings.
/// </summary>
[System.Serializable]
public class CameraTargetSettings
{
    /// <summary>
    /// The default places the camera 50 units back along -z from the followed point.
    /// </summary>
    public Vector3 offset = new Vector3(0.0f, 0.0f, -50.0f);
    public Vector2 centre = new Vector2(0.5f, 0.5f);
    public Vector3 rotation = new Vector3(0.0f, 0.0f, 0.0f);
    public float zoom = 1.0f;
    public float fovScale = 1.0f;

    public void Copy(CameraTargetSettings other)
    {
        offset = other.offset;
        centre = other.centre;
        rotation = other.rotation;
        zoom = other.zoom;
        fovScale = other.fovScale;
    }

    /// <summary>
    /// Same clamped blend as CameraTarget.LerpToSettings, but it changes the preset itself.
    /// </summary>
    public void LerpTo(CameraTargetSettings other, float t)
    {
        offset = Vector3.Lerp(offset, other.offset, t);
        centre = Vector2.Lerp(centre, other.centre, t);
        rotation = Vector3.Lerp(rotation, other.rotation, t);
        zoom = Mathf.Lerp(zoom, other.zoom, t);
        fovScale = Mathf.Lerp(fovScale, other.fovScale, t);
    }
}
