/*
 * Builds and animates a side-view river strip that follows the camera. A ring buffer of
 * fixed-width segments stores water height, depth and background offsets sampled from the terrain.
 * Each LateUpdate, TrackCamera slides the transform forward in whole segments and advances the
 * ring start. UpdateSegments fills newly exposed slots until the terrain has no data or water
 * reaches zero height, and UpdateMesh rewrites three meshes from the visible segments. After the
 * ocean is found, later segments are flat at zero and scrolling stops near it. GetHeight,
 * GetHeightAndNormal and Raycast query the stored water line.
 */
using UnityEngine;

public class River : MonoBehaviour
{
    [System.Serializable]
    protected struct Segment
    {
        /// <summary>
        /// World y of the water surface at this sample's x; it is zero once the ocean has been
        /// reached.
        /// </summary>
        public float pos;
        /// <summary>
        /// Water depth reported by the terrain; UpdateMesh places the riverbed vertex this far
        /// below pos.
        /// </summary>
        public float depth;

        /// <summary>
        /// Background edge offset, equal to backgroundHeight times the terrain's water normal, so
        /// the background band shifts along that normal.
        /// </summary>
        public float backgroundOffsetX;
        public float backgroundOffsetY;
    }

    /// <summary>
    /// Set to the most recently enabled river and cleared on disable.
    /// </summary>
    static public River Instance;

    public Material material;
    public Material backgroundMaterial;
    public Material surfaceTopMaterial;
    public Material surfaceBottomMaterial;

    public float riverDepth = 0.5f;
    public float maxPoolDepth = 10.0f;

    public float segmentWidth = 1.0f;
    public float segmentHeight = 40.0f;

    public float surfaceOffset = 0.25f;
    public float surfaceFrontWidth = 2.4f;
    public float surfaceBackWidth = 5.0f;
    public float surfaceDistance = 30.0f;
    public float surfaceTextureTileDistance = 100.0f;

    public float backgroundHeight = 1.0f;
    public float backgroundWidth = 2.0f;
    public float backgroundTextureTileDistance = 20.0f;

    /// <summary>
    /// Extra ring slots beyond the visible ones, so UpdateSegments can sample ahead of the camera
    /// before those segments come into view.
    /// </summary>
    public int lookAheadSegmentCount = 100;

    public float surfaceSpeed = 10.0f;

    /// <summary>
    /// Ring size, equal to visible segments plus look-ahead, fixed on first enable.
    /// </summary>
    private int m_segmentCount;
    private int m_visibleSegmentCount;
    private Segment[] m_segments;

    /// <summary>
    /// Ring slot of the segment at transform.position.x; visible segment k lives at slot
    /// (m_firstSegmentIndex + k) modulo m_segmentCount.
    /// </summary>
    private int m_firstSegmentIndex;
    private int m_updateSegmentIndex; // this points to the next segment to be updated

    /// <summary>
    /// World x where water at or below zero height was first found. It is float.MaxValue until
    /// then, which leaves the clamp in TrackCamera inactive.
    /// </summary>
    private float m_oceanPosX;
    private bool m_hasReachedOcean = false;

    /// <summary>
    /// Left and right widths from MainCamera at surfaceDistance; these size the strip and keep its
    /// start left of the camera.
    /// </summary>
    private float m_closeMeshLeftWidth;
    private float m_closeMeshRightWidth;

    private Mesh m_foregroundMesh;
    private Vector3[] m_foregroundVertices;

    private Mesh m_surfaceMesh;
    private Vector3[] m_surfaceVertices;
    private Vector2[] m_surfaceUVs;

    private Mesh m_backgroundMesh;
    private Vector3[] m_backgroundVertices;

    /// <summary>
    /// Accumulated surface texture scroll, decreasing by surfaceSpeed per second.
    /// </summary>
    private float m_surfaceUVOffset;

    public bool GetHeight(float posX, ref float height)
    {
        // Converts world x to a fractional index from the strip start. For example, width 1, strip
        // at x 100 and posX 103.25 give idx 3.25, so segments 3 and 4 are blended with weight
        // 0.25.
        float idx = (posX - transform.position.x) / segmentWidth;
        if (idx < 0f)
            return false;
        // Positions at or beyond the last slot have no right-hand sample to blend with, so they
        // are rejected; height is left unchanged on false.
        if (idx >= (m_segmentCount - 1))
            return false;
        int i = Mathf.FloorToInt(idx);
        float frac = idx - i;

        // Local indices are mapped into the ring; one subtraction is enough because both stay
        // below twice m_segmentCount.
        int idx0 = m_firstSegmentIndex + i;
        if (idx0 >= m_segmentCount)
            idx0 -= m_segmentCount;
        int idx1 = m_firstSegmentIndex + i + 1;
        if (idx1 >= m_segmentCount)
            idx1 -= m_segmentCount;

        float h0 = m_segments[idx0].pos;
        float h1 = m_segments[idx1].pos;
        height = Mathf.Lerp(h0, h1, frac);

        return true;
    }

    /// <summary>
    /// The height at posX and the surface normal there, from the slope to one segment further on.
    /// </summary>
    public bool GetHeightAndNormal(float posX, ref float height, ref Vector3 normal)
    {
        float nextHeight = 0f;
        // Fails if either sample lies outside the strip, so positions within one segment of its
        // end get no normal.
        if (!GetHeight(posX, ref height) || !GetHeight(posX + segmentWidth, ref nextHeight))
        {
            return false;
        }
        // (height - nextHeight, segmentWidth) is perpendicular to the slope (segmentWidth,
        // nextHeight - height). For example, heights 2 then 1 over width 1 give (1, 1, 0)/√2,
        // tilted toward the lower side.
        normal = new Vector3(height - nextHeight, segmentWidth, 0f).normalized;
        return true;
    }

    /// <summary>
    /// Returns how far the ground reported by PhysicsManager lies below y = 0, or 0 where it is at
    /// or above that level.
    /// </summary>
    private float GetDepth(Vector3 pos)
    {
        float height = 0;
        Singleton<PhysicsManager>.Instance.GetGroundHeight(pos, ref height);
        return Mathf.Max(0, -height);
    }

    public bool Raycast(Vector3 start, Vector3 end, Vector3 boundsMin, Vector3 boundsMax, ref float waterDistance)
    {
        float posX = transform.position.x;
        // Only segments overlapping the bounds' x span are tested, clamped to the ring. For
        // example, strip at 100, width 1 and bounds x 102.5 to 105.2 give segments 2 to 6, which
        // are four line pieces.
        int segmentStart = Mathf.Max(Mathf.FloorToInt((boundsMin.x - posX) / segmentWidth), 0);
        int segmentEnd = Mathf.Min(Mathf.CeilToInt((boundsMax.x - posX) / segmentWidth), m_segmentCount - 1);
        int segmentCount = segmentEnd - segmentStart;
        // Bounds lying wholly outside the strip leave nothing to test.
        if (segmentCount <= 0)
            return false;

        int idx0 = m_firstSegmentIndex + segmentStart;
        int idx1 = m_firstSegmentIndex + segmentStart + 1;
        Vector3 pos0 = new Vector3(posX + segmentStart * segmentWidth, 0f, 0f);
        Vector3 pos1 = new Vector3(posX + (segmentStart + 1) * segmentWidth, 0f, 0f);
        Vector3 intersect = Vector3.zero;
        // Pieces are tested left to right and the first crossing reported wins, so the distance
        // belongs to the leftmost hit, not necessarily the one nearest start.
        for (int i = 0; i < segmentCount; ++i)
        {
            // Indices wrap inside the loop because they advance from the ring start past the array
            // end.
            if (idx0 >= m_segmentCount)
                idx0 -= m_segmentCount;
            if (idx1 >= m_segmentCount)
                idx1 -= m_segmentCount;

            pos0.y = m_segments[idx0].pos;
            pos1.y = m_segments[idx1].pos;

            if (GeometryUtils.LineLineIntersection2D(start, end, pos0, pos1, ref intersect))
            {
                // waterDistance is the straight-line distance from start to the hit point; it is
                // left untouched when nothing is hit.
                waterDistance = (intersect - start).magnitude;
                return true;
            }

            ++idx0;
            ++idx1;
            pos0.x += segmentWidth;
            pos1.x += segmentWidth;
        }

        return false;
    }

    /// <summary>
    /// Slides the strip right in whole segments so its start stays just left of the camera's left
    /// edge, advancing the ring start once per step.
    /// </summary>
    private void TrackCamera()
    {
        // Track camera movement
        float posZ = Camera.main.transform.position.x - m_closeMeshLeftWidth;
        // Once the ocean is known, the start may not pass m_oceanPosX minus the visible width, so
        // scrolling stops with the ocean at the strip's right end.
        posZ = Mathf.Min(posZ, m_oceanPosX - segmentWidth * m_visibleSegmentCount);

        // Add segments if moved more than a segment
        float pos = transform.position.x;
        // Steps until the start is at or past the target. For example, from 100 with target 102.3
        // and width 1, it stops at 103 after three steps. It never moves left, so a camera moving
        // back does not rewind the strip.
        while (pos < posZ)
        {
            pos += segmentWidth;
            ++m_firstSegmentIndex;
            if (m_firstSegmentIndex >= m_segmentCount)
                m_firstSegmentIndex = 0;
        }

        // Commit position change to transform
        Vector3 position = transform.position;
        position.x = pos;
        transform.position = position;
    }

    /// <summary>
    /// Fills ring slots from m_updateSegmentIndex up to the slot just before m_firstSegmentIndex.
    /// At most m_segmentCount - 1 slots are filled, so update equal to first means none are.
    /// </summary>
    private void UpdateSegments()
    {
        int visibleSegmentEndIndex = m_firstSegmentIndex - 1;
        if (visibleSegmentEndIndex < 0)
            visibleSegmentEndIndex = m_segmentCount - 1;

        if (m_updateSegmentIndex == visibleSegmentEndIndex)
            return;

        // Counts the slots already filled from the strip start and how many remain. For example,
        // ring 137, first 5 and update 40 give 35 filled and 101 to fill.
        int numOldSegments = m_updateSegmentIndex - m_firstSegmentIndex;
        if (numOldSegments < 0)
            numOldSegments += m_segmentCount;
        int segmentCount = m_segmentCount - 1 - numOldSegments;

        // World x of the first slot to fill.
        float posX = transform.position.x + numOldSegments * segmentWidth;

        float waterHeight = 0f;
        Vector3 waterNormal = Vector3.up;
        float waterDepth = 0f;

        Terrain terrain = Singleton<Terrain>.Instance;
        // Stops early when the terrain has no water data for the next x; filling resumes from the
        // same slot on the next LateUpdate.
        while (segmentCount > 0)
        {
            // After the ocean is found, every further segment is flat water at zero with no depth
            // or background offset.
            if (m_hasReachedOcean)
            {
                m_segments[m_updateSegmentIndex].pos = 0f;
                m_segments[m_updateSegmentIndex].depth = 0f;

                m_segments[m_updateSegmentIndex].backgroundOffsetX = 0f;
                m_segments[m_updateSegmentIndex].backgroundOffsetY = 0f;

                ++m_updateSegmentIndex;
                if (m_updateSegmentIndex >= m_segmentCount)
                    m_updateSegmentIndex = 0;

                --segmentCount;
                ++numOldSegments;
                posX += segmentWidth;
            }
            else if (terrain.GetMinWaterHeight(posX, riverDepth, ref waterHeight, ref waterNormal, ref waterDepth))
            {
                m_segments[m_updateSegmentIndex].pos = waterHeight;
                m_segments[m_updateSegmentIndex].depth = waterDepth;

                m_segments[m_updateSegmentIndex].backgroundOffsetX = backgroundHeight * waterNormal.x;
                m_segments[m_updateSegmentIndex].backgroundOffsetY = backgroundHeight * waterNormal.y;

                if (waterHeight <= 0.0f) // reached an ocean, pick straigt lines from here on
                {
                    // The flag stays set until the next OnEnable, and recording posX activates the
                    // clamp in TrackCamera.
                    m_hasReachedOcean = true;
                    m_oceanPosX = posX;
                }

                ++m_updateSegmentIndex;
                if (m_updateSegmentIndex >= m_segmentCount)
                    m_updateSegmentIndex = 0;

                --segmentCount;
                ++numOldSegments;
                posX += segmentWidth;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Rewrites vertex positions and U coordinates of all three meshes from the visible segments,
    /// starting at the ring's first slot. Triangles and most V values from the setup methods are
    /// kept.
    /// </summary>
    private void UpdateMesh()
    {
        int idx = m_firstSegmentIndex;

        // Texture U runs as a triangle wave across segments, rising from 0 to 1 over surfaceTiling
        // segments and falling back, so tiles mirror at seams.
        int surfaceTiling = Mathf.RoundToInt(surfaceTextureTileDistance / segmentWidth);
        int surfaceTilingDir = 1;
        m_surfaceUVOffset -= surfaceSpeed * Time.deltaTime;
        // Starting phase comes from the strip's world x plus the scroll offset. For example,
        // tiling 100 and a sum of 130 give 130 % 200 = 130, which folds to 70 on a falling run.
        int surfaceTilingValue = Mathf.RoundToInt(transform.position.x + m_surfaceUVOffset) % (surfaceTiling * 2);
        if (surfaceTilingValue > surfaceTiling)
        {
            surfaceTilingValue = surfaceTiling - (surfaceTilingValue - surfaceTiling);
            surfaceTilingDir = -1;
        }

        // The background uses the same mirrored tiling but without scrolling, phased by world x
        // alone.
        int backgroundTiling = Mathf.RoundToInt(backgroundTextureTileDistance / segmentWidth);
        int backgroundTilingDir = 1;
        int backgroundTilingValue = Mathf.RoundToInt(transform.position.x) % (backgroundTiling * 2);
        if (backgroundTilingValue > backgroundTiling)
        {
            backgroundTilingValue = backgroundTiling - (backgroundTilingValue - backgroundTiling);
            backgroundTilingDir = -1;
        }

        // Segment heights are world y, while meshes are drawn with this transform's matrix, so its
        // y is subtracted to place them in local space.
        float uvOffsetY = -transform.position.y;

        // Mesh.uv returns a copy, so the edited array is assigned back below.
        Vector2[] backgroundUVs = m_backgroundMesh.uv;
        float backgroundUVMinY = 0.5f;
        // V band for the riverbed vertex. With the defaults, maxY is 0.167 and the range is 0.333.
        // Depth 0 then maps to 0.167, depth equal to riverDepth maps to 0, and deeper water falls
        // below 0.
        float backgroundUVMaxY = riverDepth / (riverDepth + backgroundHeight) * backgroundUVMinY;
        float backgroundUVRange = backgroundUVMinY - backgroundUVMaxY;

        int foregroundVertexIdx = 0;
        int surfaceVertexIdx = 0;
        int backgroundVertexIdx = 0;

        for (int i = 0; i < m_visibleSegmentCount; ++i)
        {
            // Foreground column: the top vertex sits at the surface plus surfaceOffset and the
            // bottom one maxPoolDepth below the surface. The x value comes from the bottom vertex,
            // which keeps its setup value.
            m_foregroundVertices[foregroundVertexIdx].y = m_segments[idx].pos + surfaceOffset + uvOffsetY;
            m_foregroundVertices[foregroundVertexIdx].x = m_foregroundVertices[foregroundVertexIdx + 1].x;
            m_foregroundVertices[foregroundVertexIdx + 1].y = m_segments[idx].pos - maxPoolDepth + uvOffsetY;

            // Surface pair: the near vertex copies the foreground top, and the far one is pushed
            // back by surfaceFrontWidth + surfaceBackWidth, so the strip spans z from
            // -surfaceFrontWidth to surfaceBackWidth.
            m_surfaceVertices[surfaceVertexIdx].x = m_foregroundVertices[foregroundVertexIdx].x;
            m_surfaceVertices[surfaceVertexIdx].y = m_foregroundVertices[foregroundVertexIdx].y;
            m_surfaceVertices[surfaceVertexIdx].z = m_foregroundVertices[foregroundVertexIdx].z + (surfaceFrontWidth + surfaceBackWidth);
            m_surfaceVertices[surfaceVertexIdx + 1] = m_foregroundVertices[foregroundVertexIdx];

            m_surfaceUVs[surfaceVertexIdx].x = m_surfaceUVs[surfaceVertexIdx + 1].x = (float)surfaceTilingValue / surfaceTiling;

            // Background mesh
            m_backgroundVertices[backgroundVertexIdx].x = m_foregroundVertices[foregroundVertexIdx].x + m_segments[idx].backgroundOffsetX;
            m_backgroundVertices[backgroundVertexIdx + 1].x = m_backgroundVertices[backgroundVertexIdx].x;

            // The back two background vertices share the surface point shifted by the background
            // offset and differ only in z. The front one sits at the riverbed, depth below the
            // surface, and keeps its setup x.
            m_backgroundVertices[backgroundVertexIdx].y = m_segments[idx].pos + m_segments[idx].backgroundOffsetY + uvOffsetY;
            m_backgroundVertices[backgroundVertexIdx + 1].y = m_backgroundVertices[backgroundVertexIdx].y;
            m_backgroundVertices[backgroundVertexIdx + 2].y = m_segments[idx].pos + uvOffsetY - m_segments[idx].depth;

            backgroundUVs[backgroundVertexIdx].x = backgroundUVs[backgroundVertexIdx + 1].x = backgroundUVs[backgroundVertexIdx + 2].x = (float)backgroundTilingValue / backgroundTiling;
            // Deeper water pushes the bed vertex's V further down, following the band computed
            // above.
            backgroundUVs[backgroundVertexIdx + 2].y = backgroundUVMinY - (backgroundUVRange + backgroundUVMaxY * (m_segments[idx].depth / riverDepth));

            foregroundVertexIdx += 2;
            surfaceVertexIdx += 2;
            backgroundVertexIdx += 3;

            // Surface ping pong
            surfaceTilingValue += surfaceTilingDir;
            // Bounce at the ends: with tiling 100, the sequence 99, 100, 101 becomes 99 heading
            // down. Below 0 it restarts at 1 heading up, so each end value appears once per turn.
            if (surfaceTilingValue > surfaceTiling)
            {
                surfaceTilingDir = -1;
                surfaceTilingValue = surfaceTiling - 1;
            }
            else if (surfaceTilingValue < 0)
            {
                surfaceTilingValue = 1;
                surfaceTilingDir = 1;
            }

            backgroundTilingValue += backgroundTilingDir;
            if (backgroundTilingValue > backgroundTiling)
            {
                backgroundTilingDir = -1;
                backgroundTilingValue = backgroundTiling - 1;
            }
            else if (backgroundTilingValue < 0)
            {
                backgroundTilingValue = 1;
                backgroundTilingDir = 1;
            }

            ++idx;
            if (idx >= m_segmentCount)
                idx = 0;
        }

        m_foregroundMesh.vertices = m_foregroundVertices;
        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;
        m_backgroundMesh.vertices = m_backgroundVertices;
        m_backgroundMesh.uv = backgroundUVs;

        m_backgroundMesh.RecalculateBounds();
        m_surfaceMesh.bounds = m_foregroundMesh.bounds;
        m_foregroundMesh.bounds = m_backgroundMesh.bounds;
    }

    /// <summary>
    /// Builds the foreground strip: two vertices per column at local x = i * segmentWidth and z =
    /// -surfaceFrontWidth, with transparent colours. It is rendered through the MeshFilter and
    /// MeshRenderer added here, while the other two meshes are drawn in LateUpdate.
    /// </summary>
    private void SetupForegroundMesh()
    {
        // Create mesh
        int vertexCount = m_visibleSegmentCount * 2;
        int indexCount = vertexCount * 6;

        m_foregroundVertices = new Vector3[vertexCount];
        int[] indices = new int[indexCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];

        int vertexIdx = 0;
        int indexIdx = 0;
        float posX = 0.0f;
        Color transparent = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        for (int i = 0; i < m_visibleSegmentCount; ++i)
        {
            m_foregroundVertices[vertexIdx].x = posX;
            // Both y values are replaced in UpdateMesh every frame; the x and z set here persist.
            m_foregroundVertices[vertexIdx].y = -maxPoolDepth;
            m_foregroundVertices[vertexIdx].z = -surfaceFrontWidth;
            uvs[vertexIdx].x = (float)i / m_visibleSegmentCount;
            uvs[vertexIdx].y = 1f;
            colors[vertexIdx] = transparent;
            ++vertexIdx;

            m_foregroundVertices[vertexIdx].x = posX;
            m_foregroundVertices[vertexIdx].y = -segmentHeight;
            m_foregroundVertices[vertexIdx].z = -surfaceFrontWidth;
            uvs[vertexIdx].x = (float)i / m_visibleSegmentCount;
            uvs[vertexIdx].y = 0f;
            colors[vertexIdx] = transparent;
            ++vertexIdx;

            posX += segmentWidth;
        }

        // Adjacent columns (top i, bottom i+1, next top i+2, next bottom i+3) form a quad from
        // triangles (i, i+2, i+1) and (i+1, i+2, i+3).
        for (int i = 0; i < vertexCount - 2; i += 2)
        {
            indices[indexIdx++] = i;
            indices[indexIdx++] = i + 2;
            indices[indexIdx++] = i + 1;
            indices[indexIdx++] = i + 1;
            indices[indexIdx++] = i + 2;
            indices[indexIdx++] = i + 3;
        }

        m_foregroundMesh = new Mesh();
        m_foregroundMesh.name = "WaterMesh";
        m_foregroundMesh.vertices = m_foregroundVertices;
        m_foregroundMesh.uv = uvs;
        m_foregroundMesh.triangles = indices;
        m_foregroundMesh.colors = colors;
        m_foregroundMesh.RecalculateBounds();
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = m_foregroundMesh;
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
    }

    /// <summary>
    /// Uses the same two-per-column layout and triangle order as the foreground. UpdateMesh later
    /// overwrites positions and U, so only the triangles and the V values (1 far, 0 near) persist.
    /// </summary>
    private void SetupSurfaceMesh()
    {
        // Create mesh
        int vertexCount = m_visibleSegmentCount * 2;
        int indexCount = vertexCount * 6;

        m_surfaceVertices = new Vector3[vertexCount];
        int[] indices = new int[indexCount];
        m_surfaceUVs = new Vector2[vertexCount];

        int vertexIdx = 0;
        int indexIdx = 0;
        float posX = 0.0f;
        float surfaceU = 0.0f;
        float surfaceUStep = 1.0f / m_visibleSegmentCount;
        for (int i = 0; i < m_visibleSegmentCount; ++i)
        {
            m_surfaceVertices[vertexIdx].x = posX;
            m_surfaceVertices[vertexIdx].z = surfaceDistance;
            m_surfaceUVs[vertexIdx].x = surfaceU;
            m_surfaceUVs[vertexIdx].y = 1f;
            ++vertexIdx;

            m_surfaceVertices[vertexIdx].x = posX;
            m_surfaceVertices[vertexIdx].y = -maxPoolDepth;
            m_surfaceUVs[vertexIdx].x = surfaceU;
            m_surfaceUVs[vertexIdx].y = 0f;
            ++vertexIdx;

            surfaceU += surfaceUStep;
            posX += segmentWidth;
        }

        for (int i = 0; i < vertexCount - 2; i += 2)
        {
            indices[indexIdx++] = i;
            indices[indexIdx++] = i + 2;
            indices[indexIdx++] = i + 1;
            indices[indexIdx++] = i + 1;
            indices[indexIdx++] = i + 2;
            indices[indexIdx++] = i + 3;
        }

        m_surfaceMesh = new Mesh();
        m_surfaceMesh.name = "WaterSurfaceMesh";
        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;
        m_surfaceMesh.triangles = indices;
    }

    /// <summary>
    /// Places three vertices per column at z = surfaceBackWidth + backgroundWidth, surfaceBackWidth
    /// and surfaceFrontWidth, with V 1, 0.5 and 0. Each column gap gets a back quad (vertices 0,1
    /// with 3,4) and a front quad (1,2 with 4,5).
    /// </summary>
    private void SetupBackgroundMesh()
    {
        // Create mesh
        int vertexCount = m_visibleSegmentCount * 3;
        int indexCount = vertexCount * 12;

        m_backgroundVertices = new Vector3[vertexCount];
        int[] indices = new int[indexCount];
        Vector2[] uvs = new Vector2[vertexCount];

        int vertexIdx = 0;
        int indexIdx = 0;
        float posX = 0.0f;
        for (int i = 0; i < m_visibleSegmentCount; ++i)
        {
            m_backgroundVertices[vertexIdx].x = posX;
            m_backgroundVertices[vertexIdx].y = 0;
            m_backgroundVertices[vertexIdx].z = surfaceBackWidth + backgroundWidth;
            uvs[vertexIdx].y = 1f;
            ++vertexIdx;

            m_backgroundVertices[vertexIdx].x = posX;
            m_backgroundVertices[vertexIdx].y = 0;
            m_backgroundVertices[vertexIdx].z = surfaceBackWidth;
            uvs[vertexIdx].y = 0.5f;
            ++vertexIdx;

            m_backgroundVertices[vertexIdx].x = posX;
            m_backgroundVertices[vertexIdx].y = 0;
            m_backgroundVertices[vertexIdx].z = surfaceFrontWidth;
            uvs[vertexIdx].y = 0f;
            ++vertexIdx;

            posX += segmentWidth;
        }

        for (int i = 0; i < m_visibleSegmentCount - 1; ++i)
        {
            int idx = i * 3;
            indices[indexIdx++] = idx;
            indices[indexIdx++] = idx + 3;
            indices[indexIdx++] = idx + 1;
            indices[indexIdx++] = idx + 1;
            indices[indexIdx++] = idx + 3;
            indices[indexIdx++] = idx + 4;

            indices[indexIdx++] = idx + 1;
            indices[indexIdx++] = idx + 4;
            indices[indexIdx++] = idx + 2;
            indices[indexIdx++] = idx + 2;
            indices[indexIdx++] = idx + 4;
            indices[indexIdx++] = idx + 5;
        }

        m_backgroundMesh = new Mesh();
        m_backgroundMesh.name = "BackgroundMesh";
        m_backgroundMesh.vertices = m_backgroundVertices;
        m_backgroundMesh.uv = uvs;
        m_backgroundMesh.triangles = indices;
        m_backgroundMesh.RecalculateBounds();
    }

    private void OnEnable()
    {
        Instance = this;

        // Meshes, renderer components and the ring are built only on the first enable; later
        // enables reuse them.
        if (m_segments == null)
        {
            MainCamera mainCamera = MainCamera.Instance;
            mainCamera.GetMaximumWorldWidth(surfaceDistance, out m_closeMeshLeftWidth, out m_closeMeshRightWidth);

            // For example, widths of 18.3 and 18.3 with segmentWidth 1 give 37 visible segments,
            // and with the default look-ahead a ring of 137.
            m_visibleSegmentCount = Mathf.CeilToInt((m_closeMeshLeftWidth + m_closeMeshRightWidth) / segmentWidth);
            m_segmentCount = m_visibleSegmentCount + lookAheadSegmentCount;

            SetupForegroundMesh();
            SetupSurfaceMesh();
            SetupBackgroundMesh();

            m_segments = new Segment[m_segmentCount];
            m_segments[m_segmentCount - 1].pos = transform.position.y;
        }

        // Every enable resets the ring and ocean state, so UpdateSegments refills from the
        // transform's current x on the next LateUpdate.
        m_firstSegmentIndex = 0;
        m_updateSegmentIndex = 0;
        m_oceanPosX = float.MaxValue;
        m_hasReachedOcean = false;
        m_surfaceUVOffset = 0f;
    }

    private void OnDisable()
    {
        Instance = null;
    }

    private void LateUpdate()
    {
        // Order matters: the strip is moved first, newly exposed slots are sampled at the new
        // position, and then the meshes are rebuilt from them.
        TrackCamera();
        UpdateSegments();
        UpdateMesh();

        // The surface mesh is drawn twice, once per surface material; the foreground is drawn by
        // its own MeshRenderer.
        Graphics.DrawMesh(m_surfaceMesh, transform.localToWorldMatrix, surfaceTopMaterial, 0);
        Graphics.DrawMesh(m_surfaceMesh, transform.localToWorldMatrix, surfaceBottomMaterial, 0);
        Graphics.DrawMesh(m_backgroundMesh, transform.localToWorldMatrix, backgroundMaterial, 0);
    }
}
