/*
 * Puts a random texture from textures on the renderer's material whenever enabled.
 */
using UnityEngine;

public class RandomTexture : MonoBehaviour
{
	public Texture2D[] textures;

	// Use this for initialization
	void OnEnable()
	{
		GetComponent<Renderer>().material.mainTexture = textures[Random.Range(0, textures.Length)];
	}
}
