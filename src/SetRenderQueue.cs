using UnityEngine;

/// <summary>
/// Allows setting of render queue for dynamically instantiated materials.
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
    public int renderQueue;

    /// <summary>
    /// Runs every frame, so it wins over anything else that sets the queue on this material.
    /// Calling .material gives this renderer its own material copy.
    /// </summary>
    private void LateUpdate()
    {
        GetComponent<Renderer>().material.renderQueue = renderQueue;
    }
}
