/*
 * Builds a sagging rope between a master and a slave hardpoint: Attach samples a sine-shaped slack
 * curve into an edge collider, a set of visual rope points and a quad-strip mesh, then spawns
 * hanging attachments and NPCs. Actors touching the top as ground become weights; each LateUpdate
 * projects them onto the collider line, pulls the nearest visual points toward them, eases the
 * mesh after, repositions attachments and NPCs, and knocks off detachable attachments under a
 * weight. The collider shape stays fixed after Attach; only the visual points deform. OnEnable and
 * OnDisable reset and tear down state so a pooled instance can be attached again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rope : PassableCollisionHandler
{
	/// <summary>
	/// One visual sample: targetLocalPos is where it should settle this frame, dynamicLocalPos
	/// eases toward it and is what the mesh draws, and restingHeightAboveCollider lifts it above
	/// the collider line.
	/// </summary>
	class RopePoint
	{
		public Vector2 targetLocalPos;
		public Vector2 dynamicLocalPos;
		public float restingHeightAboveCollider;
	}

	/// <summary>
	/// An actor standing on the rope; interpolatedLocalPos holds the actor's x with the collider's
	/// y at that x, and contactDuration grows from contactStartTime while contact lasts.
	/// </summary>
	class Weight
	{
		public Actor actor;
		public Vector2 contactPosition;

		public Vector2 interpolatedLocalPos;

		public float contactStartTime;
		public float contactDuration;
	}

	/// <summary>
	/// Spawn rule used by CreateNPCs: rolled once per Attach against spawnChance, then spawnCount
	/// instances are placed at random fractions of the width.
	/// </summary>
	[System.Serializable]
	public class RopeNPCConfig
	{
		public RopeNPC prefab;
		public float spawnChance = 0.5f;
		public IntRange spawnCount = new IntRange(1, 1);
	}

	/// <summary>
	/// Horizontal spacing used to turn a width into whole segments; see CalculateSegmentCount.
	/// </summary>
	public float distanceBetweenPoints = 5;
	/// <summary>
	/// Sag range as a percent of the span width; Attach picks a random value between them, while
	/// WouldCollide tests the worst case, maxSlackness.
	/// </summary>
	public float minSlackness = 2;
	public float maxSlackness = 10;

	public GoEaseType thicknessEaseType;
	public float thicknessAtEdge = 0.25f;
	public float thicknessAtCentre = 0.25f;
	public float maxRestingHeight = 0.75f;

	public float deformStrength = 150;
	public float deformSpeed = 30;

	/// <summary>
	/// Clearance band WouldCollide checks around each slack point; the start and end distances
	/// exclude points this close to the slave and master ends.
	/// </summary>
	public float clearanceAbove = 4;
	public float clearanceBelow = 7;
	public float clearanceStartDistance = 10;
	public float clearanceEndDistance = 10;

	/// <summary>
	/// World z given to the rope in Attach.
	/// </summary>
	public float collisionDepth = -0.1f;

	public LayerMask heightTestLayerMask;

	public RopeAttachment[] attachmentPrefabs;
	public float minAttachmentDensity = 15;
	public float maxAttachmentDensity = 25;
	public float attachmentStartEndPadding;
	public bool evenlySpaceAttachments;
	/// <summary>
	/// Seconds a weight must stay in contact before it can knock off a detachable attachment.
	/// </summary>
	public float attachmentTouchMinContactTime = 0.1f;

	public RopeNPCConfig[] npcConfigs;

	public PhysicsMaterial2D physicsMaterial;
	public Material ropeMaterial;

	/// <summary>
	/// Raised from CollisionEnter the first time an actor with a Player component becomes a weight.
	/// </summary>
	public System.Action PlayerHitRope;

	EdgeCollider2D m_edgeCollider;
	/// <summary>
	/// Local collider points kept next to the collider; point 0 is at zero offset (the slave end)
	/// and the last is master minus slave.
	/// </summary>
	Vector2[] m_edgeColliderPoints;

	List<RopeAttachment> m_attachments = new List<RopeAttachment>();
	/// <summary>
	/// Scratch list so UpdateAttachments removes items only after it has finished iterating
	/// m_attachments.
	/// </summary>
	List<RopeAttachment> m_detachList = new List<RopeAttachment>();
	List<RopeNPC> m_attachedNpcs = new List<RopeNPC>();
	List<Weight> m_weights = new List<Weight>();

	/// <summary>
	/// Time.time of the last vertex rewrite in UpdateMesh.
	/// </summary>
	float m_lastModifiedTime;

	RopeHardpointMaster m_master;

	bool m_hasSlavePosition;
	/// <summary>
	/// Slave position minus master position, so its x is negative when the slave lies left of the
	/// master.
	/// </summary>
	Vector3 m_slavePositionRelative;

	/// <summary>
	/// Sag depth picked in Attach; it also caps the resting heights.
	/// </summary>
	float m_appliedSlackness;

	RopePoint[] m_ropePoints;

	GameObject m_visuals;
	MeshFilter m_meshFilter;
	Mesh m_mesh;
	Vector3[] m_vertices;
	int[] m_triangles;
	Vector2[] m_uvs;

	public string Category
	{
		get
		{
			return category;
		}
	}

	/// <summary>
	/// Returns false; the trigger is instead built by CreateTrigger in Attach, once the edge
	/// collider has its points.
	/// </summary>
	protected override bool CreateTriggerOnAwake
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Predicts, without attaching, whether a rope hung between the two positions at maximum sag
	/// would pass too close to what GetDynamicHeight reports; it returns false when no Terrain
	/// instance exists.
	/// </summary>
	public bool WouldCollide(Vector3 masterPos, Vector3 slavePos)
	{
		Terrain terrain = Singleton<Terrain>.Instance;
		if(terrain == false)
			return false;

		// Uses the segment count as its sample count and tests samples 1 to count-2, skipping both
		// ends: width 23 with spacing 5 gives 4 samples at 0, 1/3, 2/3 and 1 of the span, and only
		// the middle two are tested.
		int pointCount = CalculatePointCount(masterPos.x - slavePos.x) - 1;
		if(pointCount >= 2)
		{
			Vector3 deltaPos = masterPos - slavePos;
			float maxX = deltaPos.x - clearanceEndDistance;
			// Worst-case sag: maxSlackness 10 on a 30-wide span gives 3 units.
			float appliedSlackness = (maxSlackness * deltaPos.x) / 100.0f;

			// Test slack rope points
			for(int n=1; n<pointCount-1; n++)
			{
				Vector3 ropePointLocalPos = CalculatePointLocalPosition(deltaPos, n, pointCount, appliedSlackness);
				if(ropePointLocalPos.x <= clearanceStartDistance || ropePointLocalPos.x >= maxX)
					continue;

				ropePointLocalPos += slavePos;

				// Adjust test position
				ropePointLocalPos.y += clearanceAbove;

				float dynamicHeight = 0;
				if(Singleton<PhysicsManager>.Instance.GetDynamicHeight(ropePointLocalPos, heightTestLayerMask, ref dynamicHeight) == true)
				{
					// The probe starts clearanceAbove over the point, so this passes when the
					// reported height is no more than clearanceBelow under the point; any height
					// from that depth upward counts as a collision.
					if(ropePointLocalPos.y - dynamicHeight <= (clearanceAbove + clearanceBelow))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Needs m_master set first, since it measures from the master's transform.
	/// </summary>
	public void UpdateSlavePosition(RopeHardpointSlave slave)
	{
		m_hasSlavePosition = true;
		m_slavePositionRelative = slave.transform.position - m_master.transform.position;
	}

	public float LastModifiedTime
	{
		get
		{
			return m_lastModifiedTime;
		}
	}

	public float TotalWidth
	{
		get
		{
			// Master x minus slave x, positive when the slave is on the left, and 0 until
			// attached; several methods divide by it.
			return (m_hasSlavePosition && m_master) ? -m_slavePositionRelative.x : 0.0f;
		}
	}

	/// <summary>
	/// xPercent 0 is the slave end and 1 the master end; y is the slave's world y plus the
	/// interpolated visual height, lowered by half the centre thickness so the point sits inside
	/// the drawn strip.
	/// </summary>
	public Vector3 CalculateAttachmentPosition(float xPercent)
	{
		Vector3 worldPos = Vector3.zero;
		worldPos.x = Mathf.Lerp(m_slavePositionRelative.x + m_master.transform.position.x, m_master.transform.position.x, xPercent);
		worldPos.y = m_slavePositionRelative.y + m_master.transform.position.y + InterpolateDynamicHeightLocal(xPercent) - (thicknessAtCentre * 0.5f);
		worldPos.z = transform.position.z;
		return worldPos;
	}

	public Quaternion CalculateAttachmentRotation(float xPercent, float attachmentRadius)
	{
		// Samples the rope attachmentRadius to each side as a fraction of the width, floored at
		// 0.01: radius 0.5 on a 25-wide rope gives 0.02. The normal of that chord becomes the up
		// direction.
		float offset = Mathf.Max(0.01f, attachmentRadius / TotalWidth);

		Vector2 point1 = CalculateAttachmentPosition(xPercent - offset);
		Vector2 point2 = CalculateAttachmentPosition(xPercent + offset);

		Vector2 normal;
		GeometryUtils.CalculateNormal(point1, point2, out normal);
		return GeometryUtils.QuaternionFromUp(normal);
	}


	/// <summary>
	/// Width 23 with spacing 5 gives 4 whole segments and 5 points; a negative width (slave right
	/// of master) gives fewer than 2 points, which Attach rejects.
	/// </summary>
	int CalculatePointCount(float width)
	{
		return CalculateSegmentCount(width) + 1;
	}
	int CalculateSegmentCount(float width)
	{
		return Mathf.FloorToInt(width / distanceBetweenPoints);
	}

	/// <summary>
	/// Scans for the first visual point at or past x and lerps from the point before it; before the
	/// first point it returns that point's height, and past the last it returns the last point's
	/// height. It reads the deformed points, so attachments follow the sag under weights.
	/// </summary>
	float InterpolateDynamicHeightLocal(float xPercent)
	{
		if(m_ropePoints.Length < 2)
			return 0;

		float x = TotalWidth * xPercent;
		int i = 0;
		while(i<(m_ropePoints.Length-1) && m_ropePoints[i].dynamicLocalPos.x < x)
			i++;
		
		int startIndex = Mathf.Max(0, i - 1);

		Vector2 start = m_ropePoints[startIndex].dynamicLocalPos;
		Vector2 end = m_ropePoints[i].dynamicLocalPos;
		float t = Mathf.Clamp01((x - start.x) / Mathf.Max(0.01f, end.x - start.x));
		return Mathf.Lerp(start.y, end.y, t);
	}

	/// <summary>
	/// Indexes the segment directly: width 23 has 4 segments of 5.75, so x = 12 selects segment 2,
	/// between points 2 and 3, with the index clamped to the last segment. It reads the fixed
	/// collider line, so weights are placed on the undeformed rope.
	/// </summary>
	float InterpolateColliderHeightLocal(float xPercent)
	{
		int points = m_edgeColliderPoints.Length;
		if(points < 2)
			return 0;

		float totalWidth = TotalWidth;

		float x = totalWidth * xPercent;

		int pointSegmentCount = CalculateSegmentCount(totalWidth);
		float pointSegmentWidth = totalWidth / pointSegmentCount;

		// Find proper collider point segment
		int startIndex = Mathf.FloorToInt(x / pointSegmentWidth);
		startIndex = Mathf.Clamp(startIndex, 0, m_edgeColliderPoints.Length - 2);

		int endIndex = startIndex + 1;

		Vector2 start = m_edgeColliderPoints[startIndex];
		Vector2 end = m_edgeColliderPoints[endIndex];
		float t = Mathf.Clamp01((x - start.x) / Mathf.Max(0.01f, end.x - start.x));
		return Mathf.Lerp(start.y, end.y, t);
	}

	/// <summary>
	/// percent runs from 0 to 1 across the points and sag is sin(percent × 180°) times the slack,
	/// zero at both ends and full in the middle: with 5 points and slack 1.5, point 1 sits about
	/// 1.06 below the straight line.
	/// </summary>
	static Vector3 CalculatePointLocalPosition(Vector3 startToEnd, int segmentIndex, int segmentCount, float appliedSlackness)
	{
		float percent = (float)segmentIndex / (float)(segmentCount - 1);

		Vector3 localPos = startToEnd * percent;
		float slack = Mathf.Sin(Mathf.Lerp(0, 180, percent) * Mathf.Deg2Rad) * appliedSlackness;
		localPos.y -= slack;
		return localPos;
	}

	/// <summary>
	/// Same sine profile, scaled by the smaller of maxRestingHeight and the sag depth, so the
	/// visual rope floats highest above the collider in the middle.
	/// </summary>
	float CalculateRestingHeight(int pointIndex, int pointCount)
	{
		float slackPercent = (float)pointIndex / (float)(pointCount - 1);
		float slackPercentHeight = Mathf.Sin(Mathf.Lerp(0, 180, slackPercent) * Mathf.Deg2Rad);
		return Mathf.Min(maxRestingHeight, m_appliedSlackness) * slackPercentHeight;
	}

	/// <summary>
	/// Returns without changes when fewer than 2 points fit. Order matters: m_master before
	/// UpdateSlavePosition, and both before InitMesh, CreateAttachments and CreateNPCs, which all
	/// read TotalWidth.
	/// </summary>
	public void Attach(RopeHardpointMaster master, RopeHardpointSlave slave)
	{
		int pointCount = CalculatePointCount(master.transform.position.x - slave.transform.position.x);
		if(pointCount < 2)
			return;

		Vector2[] colliderPoints = new Vector2[pointCount];
		m_ropePoints = new RopePoint[pointCount];

		Vector3 startToEnd = master.transform.position - slave.transform.position;

		// Interpolate from start point to end point with slack
		m_appliedSlackness = Random.Range(minSlackness, maxSlackness) * startToEnd.x / 100.0f;

		for(int n=0; n<pointCount; n++)
		{
			Vector3 localPos = CalculatePointLocalPosition(startToEnd, n, pointCount, m_appliedSlackness);
			colliderPoints[n] = localPos;

			RopePoint point = new RopePoint();
			// Each dynamic point starts at its resting height, so the first mesh already shows the
			// settled shape.
			point.restingHeightAboveCollider = CalculateRestingHeight(n, pointCount);
			point.targetLocalPos = localPos;
			point.dynamicLocalPos = localPos;
			point.dynamicLocalPos.y += point.restingHeightAboveCollider;
			m_ropePoints[n] = point;
		}

		// Always assign collider points
		m_edgeCollider.points = colliderPoints;
		m_edgeColliderPoints = colliderPoints;

		m_master = master;

		// Assign slave position
		UpdateSlavePosition(slave);

		// Create mesh
		InitMesh();
		// Forced build so vertices are filled even though no point has moved yet.
		UpdateMesh(true);

		// Give our rope the collision depth
		Vector3 position = gameObject.transform.position;
		position.z = collisionDepth;
		transform.position = position;

		slave.OnAttached();

		// Built only now, after the collider points exist.
		CreateTrigger();

		CreateAttachments();

		CreateNPCs();
	}

	/// <summary>
	/// Despawns attachments left from an earlier Attach before spawning the new set.
	/// </summary>
	void CreateAttachments()
	{
		// Create attachments
		m_attachments.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachments.Clear();

		if(attachmentPrefabs.Length > 0)
		{
			float relativeWidth = TotalWidth - (attachmentStartEndPadding * 2);
			
			// Density is attachments per 100 units of width: 20 on a 30-wide rope gives 6.
			int count = Mathf.FloorToInt((Random.Range(minAttachmentDensity, maxAttachmentDensity) * TotalWidth) / 100);
			if(evenlySpaceAttachments)
			{
				float interpolation = attachmentStartEndPadding / TotalWidth;
				// Width 30, padding 3 and 6 attachments give a start of 0.1 and a step of 24 / 5 /
				// 30 = 0.16, placing them from 0.1 to 0.9.
				float interpolationStep = (relativeWidth / (count-1)) / TotalWidth;

				for(int n=0; n<count; n++)
				{
					RopeAttachment prefab = attachmentPrefabs[Random.Range(0, attachmentPrefabs.Length)];
					RopeAttachment instance = TransformUtils.Instantiate(prefab, transform.parent, true, true);
					instance.AttachToRope(this, interpolation);
					m_attachments.Add(instance);

					interpolation += interpolationStep;
				}
			}
			else
			{
				for(int n=0; n<count; n++)
				{
					RopeAttachment prefab = attachmentPrefabs[Random.Range(0, attachmentPrefabs.Length)];
					RopeAttachment instance = TransformUtils.Instantiate(prefab, transform.parent, true, true);
					instance.AttachToRope(this, Random.Range(0.0f, 1.0f));
					m_attachments.Add(instance);
				}
			}
		}

		// Force attach points to match up with target
		UpdateAttachments();
	}
	void CreateNPCs()
	{
		m_attachedNpcs.ForEach(o => { Pool.Despawn(o.gameObject); });
		m_attachedNpcs.Clear();

		for(int n=0; n<npcConfigs.Length; n++)
		{
			RopeNPCConfig config = npcConfigs[n];
			// Skips the entry when the roll exceeds spawnChance, so 0.5 skips about half the time.
			if(Random.value > config.spawnChance)
				continue;
			RopeNPC prefab = config.prefab;

			int spawnCount = config.spawnCount.GetRandomValue();

			for(int i=0; i<spawnCount; i++)
			{
				RopeNPC npc = TransformUtils.Instantiate(prefab, transform.parent, true, true);
				npc.AssignRope(this, Random.Range(0.0f, 1.0f));
				m_attachedNpcs.Add(npc);
			}
		}

		// Force attach points to match up with target
		UpdateAttachedNPCs();
	}

	/// <summary>
	/// Builds one quad per segment, with a top and bottom vertex at each end and two triangles.
	/// With fewer than 1 segment no mesh is made, and UpdateMesh then does nothing.
	/// </summary>
	protected void InitMesh()
	{
		int count = CalculateSegmentCount(TotalWidth);
		if(count < 1)
			return;

		m_visuals = new GameObject("Rope Mesh");
		m_visuals.transform.parent = transform;
		m_visuals.transform.localPosition = Vector3.zero;

		m_meshFilter = m_visuals.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = m_visuals.AddComponent<MeshRenderer>();
		meshRenderer.material = ropeMaterial;

		int countVertices = count * 4;

		m_vertices = new Vector3[countVertices];
		m_triangles = new int[count * 6];
		m_uvs = new Vector2[countVertices];

		int triangleIndex = 0;
		for(int n=0; n<count; n++)
		{
			int vertexIndex = n * 4;

			m_triangles[triangleIndex++] = vertexIndex + 0;
			m_triangles[triangleIndex++] = vertexIndex + 2;
			m_triangles[triangleIndex++] = vertexIndex + 1;

			m_triangles[triangleIndex++] = vertexIndex + 1;
			m_triangles[triangleIndex++] = vertexIndex + 2;
			m_triangles[triangleIndex++] = vertexIndex + 3;

			// u spans each segment, so the texture repeats once per segment; v is 1 on the top
			// edge and 0 on the bottom.
			m_uvs[vertexIndex + 0] = new Vector2(0, 1);
			m_uvs[vertexIndex + 1] = new Vector2(0, 0);
			m_uvs[vertexIndex + 2] = new Vector2(1, 1);
			m_uvs[vertexIndex + 3] = new Vector2(1, 0);
        }

		m_mesh = new Mesh();
		// Marked dynamic because UpdateMesh rewrites the vertices whenever points move.
		m_mesh.MarkDynamic();
		m_mesh.vertices = m_vertices;
		m_mesh.triangles = m_triangles;
		m_mesh.uv = m_uvs;

		m_meshFilter.mesh = m_mesh;
	}

	protected void UpdateWeights()
	{
		for(int n=0; n<m_weights.Count; n++)
		{
			Weight weight = m_weights[n];

			// x is measured from the rope's transform; y comes from the collider at that x rather
			// than from the actor.
			float localX = weight.actor.transform.position.x - transform.position.x;
			float localY = InterpolateColliderHeightLocal(localX / TotalWidth);
			weight.interpolatedLocalPos.Set(localX, localY);

			weight.contactDuration = Time.time - weight.contactStartTime;
		}
	}

	protected void UpdateMesh(bool forceUpdateMesh = false)
	{
		if(m_mesh == false)
			return;

		// Ends are pinned to the collider ends; the loops below skip them, so they never ease.
		m_ropePoints[0].targetLocalPos = m_edgeColliderPoints[0];
		m_ropePoints[m_ropePoints.Length-1].targetLocalPos = m_edgeColliderPoints[m_edgeColliderPoints.Length-1];

		for(int n=1; n<m_ropePoints.Length-1; n++)
		{
			Vector2 desiredPosition = m_edgeColliderPoints[n] + new Vector2(0, m_ropePoints[n].restingHeightAboveCollider);
			Weight closestWeight = null;
			float closestSqrDistance = -1;
			for(int w=0; w<m_weights.Count; w++)
			{
				Weight weight = m_weights[w];

				Vector2 weightToDesired = weight.interpolatedLocalPos - desiredPosition;
				// A value of -1 marks that no weight has been found yet.
				if(closestSqrDistance < 0 || weightToDesired.sqrMagnitude < closestSqrDistance)
				{
					closestWeight = weight;
					closestSqrDistance = weightToDesired.sqrMagnitude;
				}
			}
			if(closestWeight != null)
			{
				Vector2 weightToDesired = closestWeight.interpolatedLocalPos - desiredPosition;
				closestSqrDistance = Mathf.Max(closestSqrDistance, 1.0f);

				// The pull fraction is deformStrength over squared distance, floored at 1 and
				// capped at 0.96: strength 150 pulls 0.96 of the way within 12.5 units and 0.67 at
				// 15 units.
				desiredPosition += weightToDesired * Mathf.Min(0.96f, deformStrength / closestSqrDistance);
			}

			m_ropePoints[n].targetLocalPos = desiredPosition;
		}

		bool updateMesh = false;
		for(int n=1; n<m_ropePoints.Length-1; n++)
		{
			Vector2 positionDelta = m_ropePoints[n].targetLocalPos - m_ropePoints[n].dynamicLocalPos;
			// Closes a share of the gap each frame, half of it with deformSpeed 30 at 1/60 s; gaps
			// under 0.005 squared are left alone, so vertices stop being rewritten once settled.
			if(positionDelta.sqrMagnitude > 0.005f)
			{
				m_ropePoints[n].dynamicLocalPos = m_ropePoints[n].dynamicLocalPos + (positionDelta * deformSpeed * Time.deltaTime);
				updateMesh = true;
			}
		}

		// Update the mesh
		if(updateMesh == true || forceUpdateMesh)
		{
			float totalWidth = TotalWidth;
			// Widths under 1 are treated as 1 for the percent calculations.
			if(totalWidth < 1)
				totalWidth = 1;

			for(int n=0; n<m_ropePoints.Length-1; n++)
			{
				int vertexIndex = n * 4;

				// Determine thickness percent
				float thicknessStart;
				float thicknessEnd;

				float xPercentStart = m_ropePoints[n].dynamicLocalPos.x / totalWidth;
				float xPercentEnd = m_ropePoints[n+1].dynamicLocalPos.x / totalWidth;
				// Thickness uses the distance to the nearer end, eased over half the width, then
				// blends from thicknessAtEdge toward thicknessAtCentre.
				if(xPercentStart <= 0.5f)
				{
					thicknessStart = MathUtils.Ease(0, 1, thicknessEaseType, xPercentStart, 0.5f);
				}
				else
				{
					thicknessStart = MathUtils.Ease(0, 1, thicknessEaseType, 1.0f - xPercentStart, 0.5f);
				}
				if(xPercentEnd <= 0.5f)
				{
					thicknessEnd = MathUtils.Ease(0, 1, thicknessEaseType, xPercentEnd, 0.5f);
				}
				else
				{
					thicknessEnd = MathUtils.Ease(0, 1, thicknessEaseType, 1.0f - xPercentEnd, 0.5f);
				}

				// Top vertices lie on the points; bottom vertices hang below them by the blended
				// thickness.
				m_vertices[vertexIndex + 0] = m_ropePoints[n].dynamicLocalPos;
				m_vertices[vertexIndex + 1] = (Vector3)m_ropePoints[n].dynamicLocalPos + new Vector3(0, Mathf.Lerp(-thicknessAtEdge, -thicknessAtCentre, thicknessStart));
				m_vertices[vertexIndex + 2] = m_ropePoints[n+1].dynamicLocalPos;
				m_vertices[vertexIndex + 3] = (Vector3)m_ropePoints[n+1].dynamicLocalPos + new Vector3(0, Mathf.Lerp(-thicknessAtEdge, -thicknessAtCentre, thicknessEnd));
			}

			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
			// Updated only when vertices actually changed.
			m_lastModifiedTime = Time.time;
		}
	}

	/// <summary>
	/// Attachment offsets are measured from the slave's world x and compared with each weight's x
	/// within ±AttachmentRadius, once the weight has touched for attachmentTouchMinContactTime; the
	/// first matching weight queues the attachment.
	/// </summary>
	void UpdateAttachments()
	{
		m_detachList.Clear();

		for(int n=0; n<m_attachments.Count; n++)
		{
			RopeAttachment attachment = m_attachments[n];

			attachment.OnRopeUpdate();

			if(attachment.CanDetach == true)
			{
				float attachmentOffsetX = attachment.transform.position.x - (m_slavePositionRelative.x + m_master.transform.position.x);

				for(int w=0; w<m_weights.Count; w++)
				{
					Weight weight = m_weights[w];

					if(weight.contactDuration < attachmentTouchMinContactTime)
						continue;

					if(weight.interpolatedLocalPos.x >= attachmentOffsetX - attachment.AttachmentRadius && weight.interpolatedLocalPos.x <= attachmentOffsetX + attachment.AttachmentRadius)
					{
						m_detachList.Add(attachment);
						break;
					}
				}
			}
		}

		for(int n=0; n<m_detachList.Count; n++)
		{
			RopeAttachment attachment = m_detachList[n];

			// Detached attachments despawn themselves, so they are only dropped from the list
			// here.
			attachment.DetachFromRope();
			m_attachments.Remove(attachment);
		}

		m_detachList.Clear();
	}
	void UpdateAttachedNPCs()
	{
		// NPCs that have left the rope are dropped before the rest are updated.
		m_attachedNpcs.RemoveAll(obj => { return obj.IsAttachedToRope == false; });

		for(int n=0; n<m_attachedNpcs.Count; n++)
		{
			m_attachedNpcs[n].OnRopeUpdate();
		}
	}

	protected override void Awake()
	{
		// Each Awake adds an EdgeCollider2D; its points are filled in Attach.
		m_edgeCollider = gameObject.AddComponent<EdgeCollider2D>();
		m_edgeCollider.sharedMaterial = physicsMaterial;

		base.Awake();
	}

	/// <summary>
	/// Clears per-use state so a pooled instance reads TotalWidth as 0 until Attach.
	/// </summary>
	void OnEnable()
	{
		m_master = null;
		m_hasSlavePosition = false;
		m_slavePositionRelative = Vector3.zero;

		m_weights.Clear();
	}

	/// <summary>
	/// Destroys the generated mesh objects and returns spawned attachments and NPCs to the pool.
	/// </summary>
	void OnDisable()
	{
		if(m_visuals)
		{
			Destroy(m_visuals);
			m_visuals = null;
		}
		if(m_mesh)
		{
			Destroy(m_mesh);
			m_mesh = null;
		}
		m_weights.Clear();

		m_attachments.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachments.Clear();

		m_attachedNpcs.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachedNpcs.Clear();
	}

	/// <summary>
	/// Weights are projected first so UpdateMesh deforms toward this frame's positions, and
	/// attachments and NPCs are updated afterward so they sample the updated points.
	/// </summary>
	void LateUpdate()
	{
		UpdateWeights();
		UpdateMesh();

		UpdateAttachments();
		UpdateAttachedNPCs();
	}

	/// <summary>
	/// Only ground contacts count; the first contact of an actor records its start time and may
	/// raise PlayerHitRope.
	/// </summary>
	public override void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
		if(contactInfo.isGroundContact == false)
			return;

		Weight weight = m_weights.Find((Weight w) => { return w.actor == actor; });
		if(weight == null)
		{
			weight = new Weight();
			weight.actor = actor;
			weight.contactStartTime = Time.time;
			m_weights.Add(weight);

			// Player hit rope?
			if(actor.GetComponent<Player>() && PlayerHitRope != null)
			{
				PlayerHitRope();
			}
		}
		weight.contactPosition = contactInfo.position;
	}

	/// <summary>
	/// Creates the weight if it is still missing, without raising PlayerHitRope.
	/// </summary>
	public override void CollisionStay(Actor actor, Actor.ContactInfo contactInfo)
	{
		if(contactInfo.isGroundContact == false)
			return;

		Weight weight = m_weights.Find((Weight w) => { return w.actor == actor; });
		if(weight == null)
		{
			weight = new Weight();
			weight.actor = actor;
			weight.contactStartTime = Time.time;
			m_weights.Add(weight);
		}
		weight.contactPosition = contactInfo.position;
	}

	/// <summary>
	/// Removes the weight whatever the contact type.
	/// </summary>
	public override void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
		Weight weight = m_weights.Find((Weight w) => { return w.actor == actor; });
		if(weight != null)
		{
			m_weights.Remove(weight);
		}
	}
}
