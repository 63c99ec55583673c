/*
 * A tornado wall threat that keeps a cone, spawns whirl effects, drives wind particles, lifts
 * caught objects and pushes actors behind it. OnUpdate does nothing when deltaTime is zero.
 * Otherwise it springs the cone height back toward its default, spawns whirls, refreshes the
 * cached world spine, sizes the wind particles, and advances each TornadoDebris, dropping any
 * whose Update returns false. OnFixedUpdate pushes nearby actors. OnLateUpdate scrolls the cone
 * texture and animates the whirls, despawning finished ones. Debris and whirls read the spine back
 * through GetSpineIntersectPosition and GetSpineLocalPositionAndSize.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tornado : WallThreat
{
	/// <summary>
	/// One point of the cone's centre line, in the cone's local space. Size is the whirl scale at
	/// that point and the gizmo sphere radius.
	/// </summary>
	[System.Serializable]
	public class SpineNode
	{
		public Vector3 position;

		public float size;
	}

	public static Tornado Instance;

	public ParticleSystem windParticles;

	[Header("Cone")]
	public Transform cone;

	[Header("Effects")]
	public Transform coneGroundEffects;

	/// <summary>
	/// Ordered bottom to top. GetSpineIntersectPosition assumes world y rises along the array.
	/// </summary>
	public SpineNode[] spineNodes;
	public Renderer coneRenderer;

	public TornadoWhirl whirlPrefab;

	/// <summary>
	/// Half-width and vertical margins of the box that Contains tests around the tornado's
	/// position. destroyDistanceTolerance is also the smallest orbit radius a lifted object starts
	/// with.
	/// </summary>
	[Header("Destruction")]
	public float destroyDistanceTolerance = 2f;

	public float destroyHeightBelowTolerance = 2f;

	public float destroyHeightAboveTolerance = 2f;

	/// <summary>
	/// These ranges are sampled once per lifted object by TornadoDebris. This class does not use
	/// them itself.
	/// </summary>
	[Header("Lift")]
	public FloatRange liftAxisRadiusSpeed = new FloatRange(2f, 5f);

	public FloatRange liftVerticalSpeedRange = new FloatRange(5f, 10f);

	public float liftVerticalAlignmentFilter = 5f;

	public FloatRange liftAxisAngularSpeedRange = new FloatRange(360f, 720f);

	public Vector3Range liftSelfAngularVelocityRange = new Vector3Range(new Vector3(30f, 30f, 0f), new Vector3(90f, 90f, 30f));

	public FloatRange liftLaunchAxisAngle = new FloatRange(160f, 200f);

	[Header("Launch")]
	public float launchConeHeightRatio = 0.5f;

	public float launchDespawnCameraOffsetZ = -2f;

	public float launchDespawnBackgroundOffsetZ = 150f;

	[Header("Wind")]
	public float windMinHeightAboveGround = 1f;

	public float windPushAcceleration = 50f;

	/// <summary>
	/// Min and max are hard clamps after each height change, and default is the rest height the
	/// spring returns to.
	/// </summary>
	public float coneHeightMin = 20f;

	public float coneHeightDefault = 25f;

	public float coneHeightMax = 40f;

	public float coneHeightAcceleration = 20f;

	/// <summary>
	/// Cone height that maps to a y scale of 1. For example, a height of 30 over 25 gives a scale
	/// of 1.2.
	/// </summary>
	public float coneVisualHeight = 25f;

	public float rotationSpeed = -180f;

	public Vector2 coneTextureSpeed = new Vector2(-1.5f, -0.5f);

	public float whirlIntervalMin = 0.25f;

	public float whirlIntervalMax = 0.5f;

	private float m_timeToNextWhirl;

	/// <summary>
	/// World copies of spineNodes, rebuilt each frame after the cone has moved. They are allocated
	/// in Awake and hold zero vectors until the first OnUpdate.
	/// </summary>
	private Vector3[] m_spineWorldPositions;

	private List<TornadoWhirl> m_whirls = new List<TornadoWhirl>();

	protected float m_coneHeight;

	protected float m_coneHeightSpeed;

	protected float m_windGroundHeight;

	protected List<TornadoDebris> m_debrisList = new List<TornadoDebris>();

	public float ConeHeight
	{
		get
		{
			return m_coneHeight;
		}
	}

	public override Vector3 GetCameraTarget()
	{
		return cone.position;
	}

	public override bool Contains(Vector3 position)
	{
		// The test is 2D: casting to Vector2 drops z, so only x and y offsets from the tornado
		// count.
		Vector2 vector = position - base.transform.position;
		if (vector.x > destroyDistanceTolerance || vector.x < 0f - destroyDistanceTolerance)
		{
			return false;
		}
		if (vector.y < 0f - destroyHeightBelowTolerance || vector.y > m_coneHeight + destroyHeightAboveTolerance)
		{
			return false;
		}
		return true;
	}

	public void GetSpineLocalPositionAndSize(float progress, out Vector3 position, out float size)
	{
		// Maps progress 0..1 across the node segments. For example, with 5 nodes, progress 0.6
		// gives 2.4, which is segment 2 at t 0.4. Progress of 1 or more returns the last node
		// unblended.
		float num = progress * (float)(spineNodes.Length - 1);
		int num2 = Mathf.FloorToInt(num);
		float t = num - (float)num2;
		if (num2 >= spineNodes.Length - 1)
		{
			position = spineNodes[spineNodes.Length - 1].position;
			size = spineNodes[spineNodes.Length - 1].size;
			return;
		}
		position = Vector3.Lerp(spineNodes[num2].position, spineNodes[num2 + 1].position, t);
		size = Mathf.Lerp(spineNodes[num2].size, spineNodes[num2 + 1].size, t);
	}

	/// <summary>
	/// Finds the point where the world spine crosses height y and blends linearly between the two
	/// nodes that bracket it. For example, with node heights 0, 10 and 20, y = 15 stops at i = 2
	/// with t 0.5. Above or below the spine, the end node's x and z are kept with y replaced.
	/// </summary>
	public Vector3 GetSpineIntersectPosition(float y)
	{
		if (y < m_spineWorldPositions[0].y)
		{
			Vector3 result = m_spineWorldPositions[0];
			result.y = y;
			return result;
		}
		for (int i = 1; i < m_spineWorldPositions.Length; i++)
		{
			if (!(y <= m_spineWorldPositions[i].y))
			{
				continue;
			}
			float t = Mathf.Max(0f, (y - m_spineWorldPositions[i - 1].y) / (m_spineWorldPositions[i].y - m_spineWorldPositions[i - 1].y));
			return Vector3.Lerp(m_spineWorldPositions[i - 1], m_spineWorldPositions[i], t);
		}
		Vector3 result2 = m_spineWorldPositions[m_spineWorldPositions.Length - 1];
		result2.y = y;
		return result2;
	}

	private void UpdateCone()
	{
		// After the clamp, the speed is limited so it cannot keep pushing past the bound that was
		// hit.
		m_coneHeight -= m_lastHeightDelta;
		if (m_coneHeight < coneHeightMin)
		{
			m_coneHeight = coneHeightMin;
			m_coneHeightSpeed = Mathf.Max(m_coneHeightSpeed, 0f);
		}
		else if (m_coneHeight > coneHeightMax)
		{
			m_coneHeight = coneHeightMax;
			m_coneHeightSpeed = Mathf.Min(m_coneHeightSpeed, 0f);
		}
		// Constant acceleration toward the default height. For example, at height 30, default 25,
		// acceleration 20 and dt 0.1, the speed becomes -2 and the height 29.8. Reaching the
		// default snaps the height to it and zeroes the speed, so it does not oscillate.
		if (m_coneHeight > coneHeightDefault)
		{
			m_coneHeightSpeed -= coneHeightAcceleration * Time.deltaTime;
		}
		else if (m_coneHeight < coneHeightDefault)
		{
			m_coneHeightSpeed += coneHeightAcceleration * Time.deltaTime;
		}
		else
		{
			m_coneHeightSpeed = 0f;
		}
		if (m_coneHeightSpeed < 0f)
		{
			m_coneHeight += m_coneHeightSpeed * Time.deltaTime;
			if (m_coneHeight <= coneHeightDefault)
			{
				m_coneHeight = coneHeightDefault;
				m_coneHeightSpeed = 0f;
			}
		}
		else if (m_coneHeightSpeed > 0f)
		{
			m_coneHeight += m_coneHeightSpeed * Time.deltaTime;
			if (m_coneHeight >= coneHeightDefault)
			{
				m_coneHeight = coneHeightDefault;
				m_coneHeightSpeed = 0f;
			}
		}
		cone.position = base.transform.position;
		cone.localScale = new Vector3(1f, m_coneHeight / coneVisualHeight, 1f);
		coneGroundEffects.position = base.transform.position;
		// Spins the cone about its local y axis each frame, in addition to its texture scroll.
		cone.localRotation *= Quaternion.Euler(0f, rotationSpeed * Time.deltaTime, 0f);
	}

	private void UpdateWhirls()
	{
		m_timeToNextWhirl -= Time.deltaTime;
		// At most one whirl spawns per frame. Each whirl is parented to the cone, so its local
		// pose follows the spine.
		if (m_timeToNextWhirl <= 0f)
		{
			m_whirls.Add(TransformUtils.Instantiate(whirlPrefab, cone, true, true));
			m_timeToNextWhirl = Random.Range(whirlIntervalMin, whirlIntervalMax);
		}
	}

	private void UpdateSpineWorldPositions()
	{
		for (int i = 0; i < spineNodes.Length; i++)
		{
			m_spineWorldPositions[i] = cone.TransformPoint(spineNodes[i].position);
		}
	}

	private void UpdateWind()
	{
		float value = 0f;
		float groundHeight = 0f;
		// If no ground is found, the height stays 0 and emission turns off.
		if (Singleton<PhysicsManager>.Instance.GetLowestDynamicHeight(base.transform.position.x, ref groundHeight))
		{
			value = base.transform.position.y - groundHeight;
		}
		if (value <= windMinHeightAboveGround)
		{
			windParticles.enableEmission = false;
			return;
		}
		windParticles.enableEmission = true;
		// Moves the particles down by half the height above ground and stretches them to that
		// height. For example, a gap of 6 gives a local y of -3 and a y scale of 6.
		windParticles.transform.localPosition = new Vector3(0f, (0f - value) * 0.5f);
		windParticles.transform.localScale = new Vector3(1f, value, 1f);
	}

	protected override void OnLiftDestroyable(ThreatDestroyable destroyable)
	{
		m_debrisList.Add(new TornadoDebris(destroyable, this));
	}

	protected override void OnLocationOriginChanged(Vector3 offset)
	{
		base.OnLocationOriginChanged(offset);
		// Moves the cached spine by the same origin shift, so queries before the next rebuild stay
		// in the shifted world.
		for (int i = 0; i < m_spineWorldPositions.Length; i++)
		{
			m_spineWorldPositions[i] += offset;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		// Sized to match spineNodes. It is filled later by UpdateSpineWorldPositions.
		m_spineWorldPositions = new Vector3[spineNodes.Length];
		m_coneHeight = coneHeightDefault;
		m_coneHeightSpeed = 0f;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (!(Time.deltaTime == 0f))
		{
			// Order matters. The cone moves first, then the spine is rebuilt from it, so debris
			// below reads this frame's spine.
			UpdateCone();
			UpdateWhirls();
			UpdateSpineWorldPositions();
			UpdateWind();
			// Removes, in place, debris that reports it is finished: its target is inactive, or it
			// despawned after launch.
			ListUtils.RemoveAllNoAlloc(m_debrisList, (TornadoDebris d) => !d.Update());
		}
	}

	protected override void OnFixedUpdate()
	{
		base.OnFixedUpdate();
		FixedUpdateWind();
	}

	private void FixedUpdateWind()
	{
		Vector3 position = base.transform.position;
		List<Actor> allActors = Actor.AllActors;
		for (int i = 0; i < allActors.Count; i++)
		{
			Actor actor = allActors[i];
			Vector2 vector = actor.transform.position - position;
			// Only actors to the left of the tornado and below the cone top are pushed toward
			// positive x. Inside FixedUpdate, Time.deltaTime is the fixed step, so with 50 and
			// 0.02 each step adds 1 to velocity x.
			if (vector.x < 0f && vector.y < m_coneHeight)
			{
				actor.Velocity += new Vector2(windPushAcceleration * Time.deltaTime, 0f);
			}
		}
	}

	protected override void OnLateUpdate()
	{
		coneRenderer.material.mainTextureOffset += coneTextureSpeed * Time.deltaTime;
		for (int num = 0; num < m_whirls.Count; num++)
		{
			if (!m_whirls[num].UpdateAnimation(this))
			{
				Pool.Despawn(m_whirls[num]);
				m_whirls.RemoveAt(num);
				// Steps the index back after RemoveAt, so the element that shifted into this slot
				// is not skipped.
				num--;
			}
		}
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		// Draws the local spine in green through the cone's matrix, then resets the matrix. The
		// world spine is drawn in red, and a red wire rectangle is drawn whose top is at the cone
		// height.
		if (spineNodes.Length > 0 && (bool)cone)
		{
			Gizmos.color = new Color(0f, 1f, 0f, 0.05f);
			Gizmos.matrix = cone.localToWorldMatrix;
			Gizmos.DrawSphere(spineNodes[0].position, spineNodes[0].size);
			for (int i = 1; i < spineNodes.Length; i++)
			{
				Gizmos.DrawLine(spineNodes[i - 1].position, spineNodes[i].position);
				Gizmos.DrawSphere(spineNodes[i].position, spineNodes[i].size);
			}
			Gizmos.matrix = Matrix4x4.identity;
		}
		if (m_spineWorldPositions != null)
		{
			Gizmos.color = Color.red;
			for (int j = 1; j < m_spineWorldPositions.Length; j++)
			{
				Gizmos.DrawLine(m_spineWorldPositions[j - 1], m_spineWorldPositions[j]);
			}
		}
		Gizmos.color = Color.red;
		Rect result = new Rect(base.transform.position, new Vector2(destroyDistanceTolerance * 2f, destroyHeightBelowTolerance * 2f));
		result.yMax = base.transform.position.y + m_coneHeight;
		Gizmos.DrawWireCube(result.center, result.size);
	}
}
