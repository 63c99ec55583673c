/*
 * Combines the active background cameras into one texture and blurs it for menu backdrops.
 * LateUpdate turns the render camera on only while some background camera is active in the
 * hierarchy. OnPostRender then renders each active camera, in the list's depth order, into
 * rawTexture, and afterwards blits rawTexture through the blur material onto the render target
 * that was active before.
 */
using UnityEngine;

/// <summary>
/// Renders blurred background textures for UI menus
/// </summary>
public class BackgroundTextureRenderer : Singleton<BackgroundTextureRenderer>
{
    public Camera renderCamera;
    public RenderTexture rawTexture;
    public Material blurMaterial;

    void LateUpdate()
    {
        // Enable/disable this camera based off whether or not any background cameras are visible
        bool isAnyCameraVisible = false;
        // Checked every frame because background cameras are activated and deactivated without
        // notifying this renderer.
        foreach (BackgroundTextureCamera backgroundCamera in BackgroundTextureCamera.Instances)
        {
            if (backgroundCamera.gameObject.activeInHierarchy)
            {
                isAnyCameraVisible = true;
                break;
            }
        }

        renderCamera.enabled = isAnyCameraVisible;
    }

    void OnPostRender()
    {
        // Render each background texture camera to the raw render texture
        RenderTexture restore = RenderTexture.active;
        RenderTexture.active = rawTexture;
        foreach (BackgroundTextureCamera backgroundCamera in BackgroundTextureCamera.Instances)
        {
            if (!backgroundCamera.gameObject.activeInHierarchy)
            {
                continue;
            }

            Camera camera = backgroundCamera.Camera;
            // A camera that culls no layers would draw nothing, so it is skipped.
            if (camera.cullingMask == 0)
            {
                continue;
            }

            // The camera's own target is saved and put back so that it keeps rendering to it
            // outside this pass.
            RenderTexture target = camera.targetTexture;
            camera.targetTexture = rawTexture;
            camera.Render();
            camera.targetTexture = target;
        }

        // Restoring before the blit sends the blurred result to the previously active target
        // rather than into rawTexture itself.
        RenderTexture.active = restore;

        // Apply the blur to the raw render texture
        Graphics.Blit(rawTexture, blurMaterial);
    }

    protected override void Awake()
    {
        base.Awake();
        // Clearing only depth keeps the colour already in the target, so this camera does not wipe
        // it.
        GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
    }
}
