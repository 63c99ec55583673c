using UnityEngine;

/// <summary>
/// Copy a widget's alpha value, or alpha from a tween.
/// </summary>
[ExecuteInEditMode]
public class GUICopyWidgetAlpha : MonoBehaviour 
{
    public UIWidget widget;

    private Material m_material;
    /// <summary>
    /// -1 cannot match a real alpha, so the first LateUpdate always writes it to the material.
    /// </summary>
    private float m_lastAlpha = -1.0f;

    void Awake() {
        Renderer renderer = GetComponent<Renderer>();

        // The shared material is changed, so every renderer using it gets this alpha.
        m_material = renderer.sharedMaterial;
    }

	void OnEnable()
    {
        m_lastAlpha = -1.0f;
    }

    void LateUpdate() {
        // The material is written only when the alpha has changed since the last frame.
        if (m_lastAlpha != widget.alpha) {
            m_lastAlpha = widget.alpha;
            m_material.SetFloat("_Alpha", m_lastAlpha);
        }
    }
}
