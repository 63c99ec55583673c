/*
 * Sends its own position to every look node each frame, without snapping.
 */
using UnityEngine;

public class ModelLookTarget : MonoBehaviour
{
    void LateUpdate()
    {
        if (MainCamera.ModelLookAtUpdated != null)
        {
            MainCamera.ModelLookAtUpdated(transform.position, false);
        }
    }
}
