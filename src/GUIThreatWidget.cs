/*
 * Exposes a glow sprite reference and has no behavior of its own.
 */
using UnityEngine;

public class GUIThreatWidget : MonoBehaviour
{
    public UISprite glow;
}
