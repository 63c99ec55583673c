/*
 * Each time it is enabled, registers with Ocean.Instance a depth cap starting at its own x,
 * through a zero-delay Invoke that OnDisable cancels if still pending.
 */
using UnityEngine;

public class OceanWaveLimiter : MonoBehaviour
{
	public float distance = 100f;
	public float buffer = 10f;
	public float maxDepth = 1f;

	private void AddDepthLimiter()
	{
		Ocean.Instance.AddDepthLimiter(transform.position.x, distance, buffer, maxDepth);
	}

	void OnEnable()
	{
		Invoke("AddDepthLimiter", 0f);
	}

	void OnDisable()
	{
		CancelInvoke("AddDepthLimiter");
	}
}
