/*
 * A pooled whirl effect that slides up a Tornado's spine. OnEnable rerolls the spin speed, tilt
 * and lifetime on each spawn. Tornado calls UpdateAnimation each late update and despawns the
 * whirl when it returns false at the end of its lifetime.
 */
using UnityEngine;

public class TornadoWhirl : MonoBehaviour
{
	public float spinSpeedMin = -90f;

	public float spinSpeedMax = -180f;

	public float tiltMin;

	public float tiltMax = 30f;

	public Vector2 textureOffsetStart = Vector2.zero;

	public Vector2 textureOffsetEnd = Vector2.zero;

	public Vector2 textureOffsetSpeed = new Vector2(-1.5f, -0.5f);

	public float lifetimeMin = 0.5f;

	public float lifetimeMax = 1f;

	public float movePower = 2f;

	public Renderer mesh;

	private float m_spinSpeed;

	private float m_spin;

	private float m_tilt;

	private Vector2 m_textureOffset;

	private float m_lifetime;

	private float m_timer;

	public bool UpdateAnimation(Tornado tornado)
	{
		m_timer += Time.deltaTime;
		// Normalised age from 0 to 1. Reaching 1 ends the whirl before any pose is applied.
		float num = m_timer / m_lifetime;
		if (num >= 1f)
		{
			return false;
		}
		m_textureOffset = Vector2.Lerp(textureOffsetStart, textureOffsetEnd, num);
		m_spin += m_spinSpeed * Time.deltaTime;
		Vector3 position;
		float size;
		// Raising the age to movePower shapes the climb. With a power of 2, halfway through its
		// life the whirl is only a quarter of the way along the spine, so it starts slow and
		// speeds up.
		tornado.GetSpineLocalPositionAndSize(Mathf.Pow(num, movePower), out position, out size);
		mesh.material.mainTextureOffset = m_textureOffset;
		base.transform.localRotation = Quaternion.Euler(0f, m_spin, m_tilt);
		// Sets the local pose, which is valid because the whirl is parented to the cone that the
		// spine points are local to.
		base.transform.localPosition = position;
		base.transform.localScale = Vector3.one * size;
		return true;
	}

	private void OnEnable()
	{
		m_spinSpeed = Random.Range(spinSpeedMin, spinSpeedMax);
		m_spin = 0f;
		m_tilt = Random.Range(tiltMin, tiltMax);
		m_textureOffset = textureOffsetStart;
		m_lifetime = Random.Range(lifetimeMin, lifetimeMax);
		m_timer = 0f;
	}
}
