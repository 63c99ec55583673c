/*
 * Scrolls an NGUI UITexture's uvRect position by speed per second, keeping its own copy of the
 * rect and writing it back every frame; the rect's size never changes.
 */
using UnityEngine;

public class UVTextureScroller : MonoBehaviour
{
    private Rect rect;
    private UITexture Texture_;
    public Vector2 speed = new Vector2(1, 0);
    public bool useRealTime = true;
    public bool wrap = true;

    void OnEnable()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture)
        {
            Texture_ = texture;
            // The rect is read again on every enable, so scrolling resumes from whatever uvRect
            // the texture has at that moment.
            rect = texture.uvRect;
        }
    }

    void Update()
    {
        float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;

        Vector2 step = speed * deltaTime;
        Vector2 texOffset = rect.position + step;

        if (wrap)
        {
            while (texOffset.x > 1.0f)
                texOffset.x--;
            while (texOffset.x < 0.0f)
                texOffset.x++;

            while (texOffset.y > 1.0f)
                texOffset.y--;
            while (texOffset.y < 0.0f)
                texOffset.y++;
        }

        rect.position = texOffset;
        Texture_.uvRect = rect;
    }
}
