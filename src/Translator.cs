/*
 * Moves the object by velocity, in world units per second, every frame.
 */
using UnityEngine;

public class Translator : MonoBehaviour
{
	public Vector3 			velocity;

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
