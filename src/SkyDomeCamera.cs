/*
 * Keeps the sky dome camera matched to the main camera. Each LateUpdate either copies the main
 * camera's projection and rotation or, while main camera drawing is disabled, turns the sky camera
 * off. Around each of its renders it sets GL.invertCulling from MainCamera.RevertBackfacing.
 */
using UnityEngine;

public class SkyDomeCamera : Singleton<SkyDomeCamera>
{
    protected override void Awake()
    {
        base.Awake();

        m_camera = GetComponent<Camera>();
        // MainCamera.Instance must exist when Awake runs.
        mainCamera = MainCamera.Instance.GetComponent<Camera>();
    }
    
    private Camera m_camera;
    private Camera mainCamera;
    
    public void UpdateProjection()
    {
        m_camera.projectionMatrix = mainCamera.projectionMatrix;
        m_camera.transform.rotation = mainCamera.transform.rotation;
    }
    
    void OnPreRender()
    {
        GL.invertCulling = MainCamera.Instance.RevertBackfacing;
    }
    
    void OnPostRender()
    {
        // Restores normal culling so cameras that render after this one are unaffected.
        GL.invertCulling = false;
    }
    
    void LateUpdate()
    {
        MainCamera mainCamera = MainCamera.Instance;
        
        if (!mainCamera.IsDrawingEnabled)
        {
            m_camera.enabled = false;
            return;
        }
        
        m_camera.enabled = true;
        UpdateProjection();
    }
}
