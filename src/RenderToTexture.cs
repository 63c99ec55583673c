using UnityEngine;

/// <summary>
/// After this camera renders, renders a disabled second camera with the same projection matrix.
/// </summary>
public class RenderToTexture : MonoBehaviour
{
    public Camera subCamera;
    
    private Camera m_camera;

    void OnPostRender()
    {
        subCamera.projectionMatrix = m_camera.projectionMatrix;
        subCamera.Render();
    }

    void Awake()
    {
        m_camera = GetComponent<Camera>();
        // Disabled so that it renders only through the manual Render call in OnPostRender.
        subCamera.enabled = false;
    }
}
