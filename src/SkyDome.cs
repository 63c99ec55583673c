/*
 * Applies ambient light and linear fog settings to RenderSettings for a sky dome. Start applies
 * them once, and disables the component if no MainCamera exists. Each LateUpdate reapplies ambient
 * colour, intensity and fog while the main camera reports drawing enabled, and offsets fog
 * distances by the camera's z.
 */
using UnityEngine;

public class SkyDome : Singleton<SkyDome>
{
    public Camera skyCamera;

    public bool fogEnabled = false;
    public Color fogColour = Color.white;
    public float fogStartDistance = 300.0f;
    public float fogEndDistance = 500.0f;

    public Color ambientColour = Color.black;
    public float ambientAmount = 0.5f;

    public Rotator rotator;

    void UpdateFog()
    {
        if (fogEnabled)
        {
            Vector3 cameraPosition = Camera.main.transform.position;
            RenderSettings.fogStartDistance = fogStartDistance - cameraPosition.z;
            RenderSettings.fogEndDistance = fogEndDistance - cameraPosition.z;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = fogColour;
        }

        // Fog is switched on or off from fogEnabled on every call, so changing the field at
        // runtime takes effect on the next frame.
        RenderSettings.fog = fogEnabled;
    }   

    void Start()
    {
		MainCamera mainCamera = MainCamera.Instance;
        if (!mainCamera)
        {
            enabled = false;
            return;
        }

        if (fogEnabled)
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = fogColour;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
        }
        else
        {
            RenderSettings.fog = false;
        }
         
        RenderSettings.ambientLight = ambientColour;
        RenderSettings.ambientIntensity = ambientAmount;
    }

    void LateUpdate()
    {
		MainCamera mainCamera = MainCamera.Instance;
		// When drawing is disabled, the RenderSettings values are left as they are.
		if (mainCamera.IsDrawingEnabled)
        {
            RenderSettings.ambientLight = ambientColour;
            RenderSettings.ambientIntensity = ambientAmount;
            UpdateFog();
        }
    }
}
