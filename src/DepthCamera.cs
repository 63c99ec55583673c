/*
 * Creates a child camera that re-renders the main camera's view into a render texture with a
 * replacement shader. It then publishes that texture and a maximum depth value as global shader
 * inputs.
 */
using UnityEngine;

public class DepthCamera : MonoBehaviour
{
    public Shader shader;
    public RenderTexture renderTexture;
    public float maxDepth = 50.0f;

    private Camera mainCamera;
    private Camera subCamera;
   
    void LateUpdate()
	{
        // Only the orthographic size is kept in sync each frame. Field of view, clip planes and
        // projection mode are copied once, in Awake.
        subCamera.orthographicSize = mainCamera.orthographicSize;
    }

    void Awake()
	{
        mainCamera = GetComponent<Camera>();

        // Being a child at zero local offset and rotation, the sub-camera always follows the main
        // camera's position and orientation.
        GameObject subCameraObject = new GameObject("DepthCamera");
        subCamera = subCameraObject.AddComponent<Camera>();
        subCameraObject.transform.parent = transform;
        subCameraObject.transform.localPosition = Vector3.zero;
        subCameraObject.transform.localRotation = Quaternion.identity;

        subCamera.clearFlags = CameraClearFlags.SolidColor;
        subCamera.backgroundColor = new Color(0.0f, 1.0f, 0.0f, 0.0f);
        subCamera.cullingMask = mainCamera.cullingMask | (1 << LayerMask.NameToLayer("DepthClear"));    //render clear geom to clear any depth geom ready for next frame
        subCamera.orthographic = mainCamera.orthographic;
        subCamera.orthographicSize = mainCamera.orthographicSize;
        subCamera.fieldOfView = mainCamera.fieldOfView;
        subCamera.nearClipPlane = mainCamera.nearClipPlane;
        subCamera.farClipPlane = mainCamera.farClipPlane;
        // A lower depth makes the sub-camera render before the main camera, so the texture is
        // filled before the main camera draws.
        subCamera.depth = mainCamera.depth - 1.0f;

        // Objects are drawn with whichever subshader of the given shader matches their RenderType
        // tag. Objects with no match are skipped.
        subCamera.SetReplacementShader(shader, "RenderType");
        subCamera.targetTexture = renderTexture;

        // Global, so any material can sample these values without being assigned them directly.
        Shader.SetGlobalTexture("_DepthTexture", renderTexture);
        Shader.SetGlobalFloat("_MaxDepth", maxDepth);
    }   
}
