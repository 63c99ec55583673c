/*
 * Stand-in for NGUI's UIFont (the UI library is not in the repository): a font reference that
 * labels name; a reference font can point at a replacement, as the language fonts are swapped.
 */
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}
