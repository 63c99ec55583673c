using UnityEngine;

/// <summary>
/// Copy a widget's ratio to adjust scale on the x axis, so a shader like a gradient can
/// correct properly
/// </summary>
[ExecuteInEditMode]
public class GUICopyWidgetAspect : MonoBehaviour 
{
    public UIWidget widget;

    private float m_lastAspectRatio = -1.0f;

	void OnEnable() 
    {
        m_lastAspectRatio = -1.0f;
    }

    void LateUpdate() 
    {
        // A zero height gives infinity or NaN. Because NaN never equals itself, a NaN ratio causes
        // the scale to be rewritten every frame.
        float currentAspectRatio = (float)widget.width / (float)widget.height;

        if (m_lastAspectRatio != currentAspectRatio) {
            m_lastAspectRatio = currentAspectRatio;

            // The y scale is the reference. For example, a 200 by 100 widget with y scale 1 gets
            // an x scale of 2.
            transform.localScale = new Vector3(
                transform.localScale.y * currentAspectRatio,
                transform.localScale.y,
                transform.localScale.z);
        }
    }
}
