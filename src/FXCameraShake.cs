/*
 * Shakes the main camera with a strength that falls off linearly with distance, once on enable and
 * again every frame; unless persistent, the object deactivates itself after the first shake.
 */
using UnityEngine;

public class FXCameraShake : MonoBehaviour
{
	public bool persistent;

	public float magnitude = 1f;

	public float duration = 1f;

	public float radius = 10f;

	public void TriggerShake()
	{
		if ((bool)MainCamera.Instance)
		{
			if (radius <= 0f)
			{
				MainCamera.Instance.Shake(duration, magnitude);
			}
			else
			{
				Vector3 vector = MainCamera.Instance.transform.position - base.transform.position;
				vector.z = 0f;
				float magnitude = vector.magnitude;
				if (magnitude < radius)
				{
					// At 5 units with radius 10, falloff is 0.5 and the magnitude is halved; at
					// the radius or beyond, nothing shakes.
					float falloff = 1f - magnitude / radius;
					MainCamera.Instance.Shake(duration, this.magnitude * falloff);
				}
			}
		}
		if (!persistent)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		Invoke("TriggerShake", 0f);
	}

	private void OnDisable()
	{
		CancelInvoke();
	}

	private void Update()
	{
		TriggerShake();
	}
}
