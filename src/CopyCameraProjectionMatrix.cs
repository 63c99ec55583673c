/*
 * Copies another camera's projection matrix every frame, so custom off-centre or mirrored
 * projections carry over to this camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyCameraProjectionMatrix : MonoBehaviour
{
    public Camera targetCamera;

    private Camera m_camera;

    void LateUpdate()
    {
        // The camera reference is fetched on first use, so it also works when the script runs in
        // the editor.
        if (!m_camera)
        {
            m_camera = GetComponent<Camera>();
        }

        m_camera.projectionMatrix = targetCamera.projectionMatrix;
    }
}
