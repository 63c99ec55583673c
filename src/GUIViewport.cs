/*
 * Makes its Camera render only inside this widget's on-screen rectangle, recomputing the camera's
 * pixel rect on every widget update, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GUIViewport : UIWidget
{
    protected override void OnUpdate()
    {
        base.OnUpdate();
        UpdateCameraRect();
    }

    private void UpdateCameraRect()
    {
        Vector3 screenPosition = UICamera.mainCamera.WorldToScreenPoint(transform.position);

        float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
        // Converts widget units to screen pixels, e.g. a width of 400 with an adjustment of 2
        // gives 200 px.
        float screenWidth = width / pixelSizeAdjustment;
        float screenHeight = height / pixelSizeAdjustment;

        // The rect is centered on the widget's projected screen position: half the size is
        // subtracted on each axis.
        Rect viewportRectPixels = new Rect(
            screenPosition.x-(screenWidth * 0.5f), 
            screenPosition.y-(screenHeight * 0.5f), 
            screenWidth, 
            screenHeight);
        GetComponent<Camera>().pixelRect = viewportRectPixels;
    }
}
