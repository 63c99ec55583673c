/*
 * Asset that wraps a single audio clip for reuse across components.
 */
using UnityEngine;

public class Sound : ScriptableObject
{
	public AudioClip clip;
}
