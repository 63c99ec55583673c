/*
 * Stand-in for NGUI's UIAtlas (the UI library is not in the repository): the sprite sheet a
 * UISprite names its sprites in. Art is not here, so it only stands as a reference.
 */
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
