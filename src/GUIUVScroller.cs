/*
 * Scrolls a UITexture's UV rectangle at a constant speed each frame, optionally wrapping the
 * offset back into 0..1.
 */
using UnityEngine;

public class GUIUVScroller : MonoBehaviour
{
    public Vector2      speed               = new Vector2(1.0f, 0.0f);
    public bool         useRealTime         = true;
    public bool         wrap                = true;

    UITexture           m_uiTexture;

    void OnEnable()
    {
        // Looked up on every enable; if the component is missing, Update does nothing.
        m_uiTexture = GetComponent<UITexture>();
    }

    void Update()
    {
        if (!m_uiTexture) {
            return;
        }

        // Real time keeps the scroll moving while Time.timeScale is 0.
        float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        Vector2 deltaUV = speed * deltaTime;
        Rect uvRect = m_uiTexture.uvRect;
        uvRect.x += deltaUV.x;
        uvRect.y += deltaUV.y;
        if (wrap) {
            // The loops handle overshoot of more than one unit, e.g. 2.3 becomes 1.3 and then 0.3;
            // exactly 1.0 stays, since the test is strict.
            while (uvRect.x > 1.0f) {
                uvRect.x--;
            }
            while (uvRect.x < 0.0f) {
                uvRect.x++;
            }
            while (uvRect.y > 1.0f) {
                uvRect.y--;
            }
            while (uvRect.y < 0.0f) {
                uvRect.y++;
            }
        }
        m_uiTexture.uvRect = uvRect;
    }
}
