/*
 * Fades a renderer's material alpha toward a target: up to 1 while the photo screen opens and back
 * to 0 when it closes, one full fade per fadeDuration seconds. The photo-taken events snap alpha
 * to 1 at once. Handlers are added in OnEnable and removed in OnDisable, so a disabled object gets
 * no callbacks.
 */
using UnityEngine;

public class GhostAlpha : MonoBehaviour
{
  private Material m_material;
  private float m_currentAlpha;
  private float m_targetAlpha;

  public bool useRealTime = true;
  public float fadeDuration = 1f;
  private void OnEnable()
  {
    if (!m_material)
    {
      Renderer r = GetComponent<Renderer>();
      if (r)
      {
        // Renderer.material returns a per-renderer instance, so the fade affects only this
        // renderer.
        m_material = r.material;
      }
    }

    m_currentAlpha = 0f;
    m_targetAlpha = 0f;

    GUIScreen_GamePhoto.BeforePhotoTaken += OnBeforePhotoTaken;
    GUIScreen_GamePhoto.PhotoTaken += OnPhotoTaken;

    GUIScreen.Get<GUIScreen_GamePhoto>().Opening += OnPhotoScreenOpening;
    GUIScreen.Get<GUIScreen_GamePhoto>().Closing += OnPhotoScreenClosing;
  }

  void OnDisable()
  {
    GUIScreen_GamePhoto.BeforePhotoTaken -= OnBeforePhotoTaken;
    GUIScreen_GamePhoto.PhotoTaken -= OnPhotoTaken;

    GUIScreen.Get<GUIScreen_GamePhoto>().Opening -= OnPhotoScreenOpening;
    GUIScreen.Get<GUIScreen_GamePhoto>().Closing -= OnPhotoScreenClosing;
  }

  void OnBeforePhotoTaken()
  {
    //force perfect alpha=1 so that the camera records an initial image that's fully opaque
    m_currentAlpha = 1f;
  }

  void OnPhotoTaken(int unused)
  {
    //ditto ^
    m_currentAlpha = 1f;
  }

  void OnPhotoScreenOpening(GUIScreen screen)
  {
    m_targetAlpha = 1f;
  }

  void OnPhotoScreenClosing(GUIScreen screen)
  {
    m_targetAlpha = 0f;
  }

  void Update()
  {
    if (m_material)
    {
      // By default the fade uses unscaled time, so it keeps running while game time is paused or
      // slowed.
      float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
      if (m_currentAlpha < m_targetAlpha)
      {
        // Steps toward the target by deltaTime/fadeDuration and clamps so it never overshoots:
        // with fadeDuration 1, after 0.5 s alpha goes from 0 to 0.5.
        m_currentAlpha = Mathf.Min(m_currentAlpha + deltaTime / fadeDuration, m_targetAlpha);
      }
      else if (m_currentAlpha > m_targetAlpha)
      {
        m_currentAlpha = Mathf.Max(m_currentAlpha - deltaTime / fadeDuration, m_targetAlpha);
      }

      Color c = m_material.color;
      c.a = m_currentAlpha;
      m_material.color = c;
    }
  }
}
