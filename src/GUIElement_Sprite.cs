/*
 * Element type that only adds a UISprite field to GUIElement_Base.
 */
using UnityEngine;

public class GUIElement_Sprite :GUIElement_Base
{
    public UISprite sprite;
}
