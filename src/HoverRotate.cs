/*
 * Sways its transform about its starting rotation while enabled, each axis on a sine wave, on
 * unscaled time so it keeps moving while the game is paused.
 */
using UnityEngine;

public class HoverRotate : MonoBehaviour
{
	/// <summary> Largest angle in degrees about each axis. </summary>
	public Vector3 amplitude = new Vector3(0.0f, 0.0f, 3.0f);
	/// <summary> Seconds for one full sway. </summary>
	public float period = 3.0f;

	private Quaternion m_initialRotation;
	private float m_time;

	private void OnEnable()
	{
		m_initialRotation = transform.localRotation;
		m_time = 0.0f;
	}

	private void Update()
	{
		m_time += Time.unscaledDeltaTime;
		float wave = Mathf.Sin(m_time * Mathf.PI * 2.0f / period);
		transform.localRotation = m_initialRotation * Quaternion.Euler(amplitude * wave);
	}
}
