/*
 * Simulates a scrolling strip of ocean surface as heights on evenly spaced segments that follow
 * the main camera, draws it with procedural meshes, and answers height, normal and raycast queries
 * against it, asking River.Instance first. Start sizes the segment window from the camera and
 * builds the meshes. Every LateUpdate then runs TrackCamera, UpdateWaves, UpdateTsunami,
 * UpdateSegments and UpdateMesh in that order, each reading state the step before it left. Segment
 * heights live in a ring buffer whose logical start is m_firstSegmentIndex, so scrolling only
 * rotates an index. Waves are moving x spans drawn from a shuffled queue of OceanWaveParams; their
 * depth comes from the ground and can be capped by registered depth limiters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ocean : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; with several instances the last one to wake is kept.
    /// </summary>
    public static Ocean Instance;

    public Material material;
    public Material backgroundMaterial;
    public Material surfaceMaterial;

    /// <summary>
    /// Amplitudes above this exceed it only in deeper water: UpdateSegments adds a quarter of the
    /// wave's depth, up to the full amplitude.
    /// </summary>
    public float maxShallowWaveAmplitude = 1f;
    public float maxDepthForWaveScale = 10f;
    /// <summary>
    /// Peak shape exponent used when a wave's end is no deeper than its start; minPeakScale is
    /// reached when the end is maxDepthDeltaForPeak deeper.
    /// </summary>
    public float maxPeakScale = 1f;
    public float minPeakScale = 0.5f;
    public float maxDepthForPeak = 10f;
    public float maxDepthDeltaForPeak = 10f;
    /// <summary>
    /// Scales the horizontal sway that UpdateSegments gives each segment.
    /// </summary>
    public float waveOffsetScale = 1f;
    /// <summary>
    /// Per-second rates for easing a wave's boundary depths toward the ground depth, used as Lerp
    /// factors times Time.deltaTime; the first is used when the depth grows.
    /// </summary>
    public float depthIncreaseFilter = 5f;
    public float depthDecreaseFilter = 5f;
    /// <summary>
    /// World x spacing of segments; many positions are divided by it, so it must be above zero.
    /// </summary>
    public float segmentWidth = 1f;
    /// <summary>
    /// Depth below zero of the bottom edge of the foreground mesh.
    /// </summary>
    public float segmentHeight = 40f;
    /// <summary>
    /// Added to each segment height when writing foreground and surface vertices; height queries
    /// return heights without it.
    /// </summary>
    public float surfaceOffset = 0.25f;
    /// <summary>
    /// The foreground mesh lies at z equal to minus this; the surface strip's middle row lies twice
    /// this further back.
    /// </summary>
    public float surfaceExtrudeHalfWidth = 2.5f;
    /// <summary>
    /// z of the surface strip's far edge, the background quad and the tsunami plane's near edge;
    /// also the distance at which the close window width is taken from the camera.
    /// </summary>
    public float surfaceDistance = 30f;
    /// <summary>
    /// World distance covered by one sweep of the surface texture U from 0 to 1; see UpdateMesh.
    /// </summary>
    public float surfaceTextureTileDistance = 100f;
    /// <summary>
    /// Depth below zero of the background quad and of the lower edge of the mesh bounds.
    /// </summary>
    public float segmentDepth = 10f;
    /// <summary>
    /// z of the tsunami plane's far edge, and the distance at which the far width is taken from the
    /// camera.
    /// </summary>
    public float planeDistance = 180f;
    public float worldEdgePadding = 2f;

    /// <summary>
    /// Tsunami head columns shift in x by this times the square of their 0..1 index, so the upper
    /// part leans.
    /// </summary>
    public float tsunamiSkewOffset = 0f;
    /// <summary>
    /// World length of the tsunami head; it sets how many head segments SetupTsunamiMesh allocates.
    /// </summary>
    public float tsunamiHeadLength = 10f;
    /// <summary>
    /// Distance past the tsunami head over which ordinary waves grow from zero to full height.
    /// </summary>
    public float tsunamiSmoothDistance = 20f;
    /// <summary>
    /// Height factor for the far edge of the tsunami plane relative to its near edge.
    /// </summary>
    public float tsunamiFarScale = 0.5f;
    public GameObject tsunamiFrontEffects;
    public Material tsunamiPlaneMaterial;

    public OceanWaveParams[] waveParamsList;
    /// <summary>
    /// Starting height of the top vertices in the foreground and surface meshes, kept until the
    /// first UpdateMesh.
    /// </summary>
    private float MaxWaveHeight = 50f;

    /// <summary>
    /// Filled by ShuffleWaveParams and consumed from the front, one entry per run of waves.
    /// </summary>
    protected List<OceanWaveParams> m_waveParamsQueue = new List<OceanWaveParams>();

    /// <summary>
    /// One wave as a world x span [startPos, endPos] that moves with the ocean speed; length is in
    /// whole world units, and startDepth and endDepth are smoothed ground depths at its two ends.
    /// </summary>
    [System.Serializable]
    protected class WaveInfo
    {
        public float startPos;
        public float endPos;
        public int length;
        public float amplitude;
        public float peakOffset;
        public OceanWaveParams waveParams;
        public float startDepth;
        public float endDepth;
    }

    protected List<WaveInfo> m_waveInfoList = new List<WaveInfo>();

    /// <summary>
    /// World x range where GetDepth caps depth at maxDepth, easing the cap in and out over buffer
    /// at each end.
    /// </summary>
    protected class DepthLimiter
    {
        public float startPos;
        public float endPos;
        public float buffer;
        public float maxDepth;
    }

    protected List<DepthLimiter> m_depthLimiters = new List<DepthLimiter>();

    /// <summary>
    /// State of one segment: pos is its height, offset its horizontal sway, farPos the height of
    /// the surface's back edge (non-zero only under the tsunami), and tsunamiRatio a 0..1 tsunami
    /// weight used for vertex colour.
    /// </summary>
    protected struct Segment
    {
        public float pos;
        public float offset;
        public float farPos;
        public float tsunamiRatio;
    }

    /// <summary>
    /// Copied into m_speed by Start and Reset; wave spans and the generation point shift by m_speed
    /// world units per second.
    /// </summary>
    public float initialSpeed = 0f;

    /// <summary>
    /// Ring buffer of segment state: logical segment k, counted from the window's left edge, lives
    /// at (m_firstSegmentIndex + k) wrapped by m_segmentCount.
    /// </summary>
    protected int m_segmentCount = 0;
    protected Segment[] m_segments;
    protected int m_firstSegmentIndex = 0;

    /// <summary>
    /// Tsunami head profile, rebuilt each frame by UpdateTsunami; m_tsunamiHeadSegmentOffset is the
    /// logical segment index of its first entry and may be negative.
    /// </summary>
    protected Segment[] m_tsunamiHeadSegments;
    protected int m_tsunamiHeadSegmentCount;
    protected int m_tsunamiHeadSegmentOffset;
    /// <summary>
    /// World x of the tsunami front, used by UpdateMesh to fade vertex colour behind it.
    /// </summary>
    protected float m_tsunamiPosX = 0;

    /// <summary>
    /// Wave generation state: the params of the current run, the waves left in the run, and the
    /// world x where the next wave will start.
    /// </summary>
    protected OceanWaveParams m_currentWaveParams = null;
    protected int m_currentWaveParamsCount = 0;
    protected float m_currentWaveEndPos = 0f;
    protected float m_speed = 0f;
    /// <summary>
    /// World x of the window's left edge, which is also logical segment 0.
    /// </summary>
    protected float m_oceanStartPosX = 0f;

    /// <summary>
    /// Half extents of the visible area to the left and right of the ocean's x, taken from the
    /// camera at surfaceDistance (close) and planeDistance (far).
    /// </summary>
    protected float m_closeMeshLeftWidth;
    protected float m_closeMeshRightWidth;
    protected float m_farMeshLeftWidth;
    protected float m_farMeshRightWidth;

    protected Mesh m_foregroundMesh;
    protected Vector3[] m_foregroundVertices;
    protected Mesh m_backgroundMesh;
    protected Mesh m_surfaceMesh;
    protected Vector3[] m_surfaceVertices;
    protected Vector2[] m_surfaceUVs;
    protected Mesh m_tsunamiMesh;
    protected GameObject m_tsunamiFrontEffectsInstance;

    public float Speed
    {
        get { return m_speed; }
    }

    /// <summary>
    /// Returns the river's height where the river answers; otherwise it converts posX to a
    /// fractional logical segment index and lerps between that segment and the next, returning
    /// false outside [0, count - 1). Example: segmentWidth 1, window start 100 and posX 103.25 give
    /// ratio 3.25, index 3 and weight 0.25; with m_firstSegmentIndex 8 and 10 segments, the ring
    /// slots are 11 - 10 = 1 and 2.
    /// </summary>
    public bool GetHeight(float posX, ref float height)
    {
        if (River.Instance && River.Instance.GetHeight(posX, ref height))
        {
            return true;
        }

        float segmentRatio = (posX - m_oceanStartPosX) / segmentWidth;
        if (segmentRatio < 0)
        {
            return false;
        }

        if (segmentRatio >= m_segmentCount - 1)
        {
            return false;
        }

        int index = Mathf.FloorToInt(segmentRatio);
        float segmentOffset = segmentRatio - index;
        // m_firstSegmentIndex is below the count and index is below count - 1, so one subtraction
        // is enough to wrap.
        int index0 = m_firstSegmentIndex + index;
        if (index0 >= m_segmentCount)
        {
            index0 -= m_segmentCount;
        }

        int segmentIndex1 = m_firstSegmentIndex + index + 1;
        if (segmentIndex1 >= m_segmentCount)
        {
            segmentIndex1 -= m_segmentCount;
        }

        float height0 = m_segments[index0].pos;
        float height1 = m_segments[segmentIndex1].pos;

        height = Mathf.Lerp(height0, height1, segmentOffset);

        return true;
    }

    /// <summary>
    /// The height at posX and the surface normal there, from the slope to one segment further on.
    /// </summary>
    public bool GetHeightAndNormal(float posX, ref float height, ref Vector2 normal)
    {
        float nextHeight = 0f;
        if (!GetHeight(posX, ref height) || !GetHeight(posX + segmentWidth, ref nextHeight))
        {
            return false;
        }
        // The normal is the slope vector (segmentWidth, nextHeight - height) turned a quarter
        // left: flat water gives (0, 1), and a rise of 1 over a width of 1 gives about (-0.71,
        // 0.71).
        normal = new Vector2(height - nextHeight, segmentWidth).normalized;
        return true;
    }

    /// <summary>
    /// Tests the line from start to end against each segment pair whose x lies within the bounds,
    /// from left to right, and returns the distance from start to the first intersection that
    /// GeometryUtils.LineLineIntersection2D reports. Example: window start 0, width 1 and bounds x
    /// from 2.3 to 4.1 give startIndex 2, endIndex 5 and three pairs: 2-3, 3-4 and 4-5.
    /// </summary>
    public bool Raycast(Vector3 start, Vector3 end, Vector3 boundsMin, Vector3 boundsMax, ref float waterDistance)
    {
        if (River.Instance && River.Instance.Raycast(start, end, boundsMin, boundsMax, ref waterDistance))
        {
            return true;
        }

        int startIndex = Mathf.Max(Mathf.FloorToInt((boundsMin.x - m_oceanStartPosX) / segmentWidth), 0);
        // Clamping to count - 1 keeps index1 inside the window; bounds that lie wholly outside the
        // window give no iterations.
        int endIndex = Mathf.Min(Mathf.CeilToInt((boundsMax.x - m_oceanStartPosX) / segmentWidth), m_segmentCount - 1);
        int iterations = endIndex - startIndex;
        if (iterations <= 0)
        {
            return false;
        }

        int index0 = m_firstSegmentIndex + startIndex;
        int index1 = m_firstSegmentIndex + startIndex + 1;
        Vector3 endPoint0 = new Vector3(m_oceanStartPosX + segmentWidth * startIndex, 0f, 0f);
        Vector3 endPoint1 = new Vector3(m_oceanStartPosX + segmentWidth * (startIndex + 1), 0f, 0f);
        Vector3 intersection = Vector3.zero;

        for (int i = 0; i < iterations; i++)
        {
            if (index0 >= m_segmentCount)
            {
                index0 -= m_segmentCount;
            }

            if (index1 >= m_segmentCount)
            {
                index1 -= m_segmentCount;
            }

            endPoint0.y = m_segments[index0].pos;
            endPoint1.y = m_segments[index1].pos;

            if (GeometryUtils.LineLineIntersection2D(start, end, endPoint0, endPoint1, ref intersection))
            {
                waterDistance = (intersection - start).magnitude;
                return true;
            }

            index0++;
            index1++;
            endPoint0.x += segmentWidth;
            endPoint1.x += segmentWidth;
        }

        return false;
    }

    /// <summary>
    /// Limiters are applied in the order they were added, and each one only lowers depth.
    /// UpdateWaves drops a limiter once the window's left edge passes its endPos.
    /// </summary>
    public void AddDepthLimiter(float startPos, float distance, float buffer, float maxDepth)
    {
        DepthLimiter depthLimiter = new DepthLimiter();
        depthLimiter.startPos = startPos;
        depthLimiter.endPos = startPos + distance;
        depthLimiter.buffer = buffer;
        depthLimiter.maxDepth = maxDepth;

        m_depthLimiters.Add(depthLimiter);
    }

    /// <summary>
    /// Places the ocean 2 × m_segmentCount segments left of the camera and restarts wave generation
    /// there; the next TrackCamera steps it back up to the camera one segment at a time. Depth
    /// limiters are kept. It uses the segment count and left width, so Start must have run.
    /// </summary>
    public void Reset()
    {
        Vector3 pos = transform.position;
        pos.x = Camera.main.transform.position.x - segmentWidth * m_segmentCount * 2;
        transform.position = pos;
        m_oceanStartPosX = pos.x - m_closeMeshLeftWidth;
        m_currentWaveEndPos = pos.x;

        m_waveParamsQueue.Clear();
        m_currentWaveParams = null;
        m_currentWaveParamsCount = 0;
        m_waveInfoList.Clear();
        m_speed = initialSpeed;
    }

    /// <summary>
    /// Moves the ocean right in whole segmentWidth steps until its x reaches the camera's, so it
    /// stays on a fixed grid. Each step moves the ring start one slot, turning the old leftmost
    /// slot into the new rightmost. It never moves left. Example: x 8, camera 10.4 and width 1 give
    /// three steps to 11, and m_firstSegmentIndex advances by 3.
    /// </summary>
    private void TrackCamera()
    {
        float cameraPosX = Camera.main.transform.position.x;
        float posX = transform.position.x;

        while (posX < cameraPosX)
        {
            posX += segmentWidth;
            m_oceanStartPosX = posX - m_closeMeshLeftWidth;

            m_firstSegmentIndex++;
            if (m_firstSegmentIndex >= m_segmentCount)
            {
                m_firstSegmentIndex = 0;
            }
        }

        Vector3 pos = transform.position;
        pos.x = posX;
        transform.position = pos;
    }

    /// <summary>
    /// Builds a bag with each params repeated occurances times, then shuffles it; UpdateWaves needs
    /// at least one entry with occurances above zero to draw from.
    /// </summary>
    private void ShuffleWaveParams()
    {
        m_waveParamsQueue.Clear();

        foreach (OceanWaveParams waveParams in waveParamsList)
        {
            for (int i = 0; i < waveParams.occurances; i++)
            {
                m_waveParamsQueue.Add(waveParams);
            }
        }

        ListUtils.Shuffle(m_waveParamsQueue);
    }

    /// <summary>
    /// Depth is the ground height below zero, so ground above zero gives 0; every limiter covering
    /// pos.x, bounds included, then caps it in turn.
    /// </summary>
    private float GetDepth(Vector3 pos)
    {
        float height = 0f;
        PhysicsManager.Instance.GetGroundHeight(pos, ref height);

        float depth = Mathf.Max(0f, -height);

        foreach (DepthLimiter depthLimiter in m_depthLimiters)
        {
            if (pos.x >= depthLimiter.startPos && pos.x <= depthLimiter.endPos)
            {
                if (pos.x < depthLimiter.startPos + depthLimiter.buffer)
                {
                    float lerp = (pos.x - depthLimiter.startPos) / depthLimiter.buffer;
                    // Maps the 0..1 position through a sine ease with flat ends: 0 stays 0, 0.5
                    // stays 0.5 and 1 stays 1. Example: buffer 10, startPos 100 and x 105 give
                    // 0.5, so a ground depth of 8 under a cap of 1 becomes 4.5.
                    lerp = Mathf.Sin((lerp - 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    // In the buffer the depth is blended toward the capped depth, so a shallower
                    // ground depth is never raised.
                    depth = Mathf.Lerp(depth, Mathf.Min(depth, depthLimiter.maxDepth), lerp);
                }
                else if (pos.x > depthLimiter.endPos - depthLimiter.buffer)
                {
                    // Mirrors the start buffer, so the cap fades out toward endPos. With buffer 0
                    // neither buffer branch is taken, and the cap applies across the whole range.
                    float lerp = (depthLimiter.endPos - pos.x) / depthLimiter.buffer;
                    lerp = Mathf.Sin((lerp - 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    depth = Mathf.Lerp(depth, Mathf.Min(depth, depthLimiter.maxDepth), lerp);
                }
                else
                {
                    depth = Mathf.Min(depth, depthLimiter.maxDepth);
                }
            }
        }

        return depth;
    }

    /// <summary>
    /// Moves waves by the frame's travel, re-eases their boundary depths, drops waves wholly left
    /// of the window, and appends new waves until the generation point passes the window's right
    /// edge.
    /// </summary>
    private void UpdateWaves()
    {
        // Left and right world x of the segment window after TrackCamera.
        float cameraSegmentsPos = transform.position.x - m_closeMeshLeftWidth;
        float segmentsEndPos = cameraSegmentsPos + segmentWidth * m_segmentCount;

        // Remove depth limiters that are behind the camera
        int i = 0;
        while (i < m_depthLimiters.Count)
        {
            if (cameraSegmentsPos > m_depthLimiters[i].endPos)
            {
                m_depthLimiters.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        // Update wave infos and remove waves behind camera
        float headDepth = 0;
        Vector3 depthPoint = Vector3.zero;
        if (m_waveInfoList.Count > 0)
        {
            // Depth chain: each wave's start depth eases toward the previous wave's end depth,
            // beginning from the ground depth at the first wave's start.
            depthPoint.x = m_waveInfoList[0].startPos;
            headDepth = GetDepth(depthPoint);
        }

        float speed = m_speed * Time.deltaTime;
        // The generation point moves with the waves, so new waves stay joined to the last one.
        m_currentWaveEndPos += speed;

        int waveRemoveCount = 0;
        foreach (WaveInfo waveInfo in m_waveInfoList)
        {
            waveInfo.endPos += speed;
            // Waves move together and are appended in x order, so the ones past the window's left
            // edge are the first waveRemoveCount entries, which RemoveRange drops below.
            if (waveInfo.endPos <= cameraSegmentsPos)
            {
                waveRemoveCount++;
                continue;
            }

            waveInfo.startPos += speed;

            if (waveInfo.startDepth < headDepth)
            {
                // Lerp clamps its factor to 1. A filter of 5 at 0.02 s closes 10% of the gap per
                // frame, while a long frame snaps to the target.
                waveInfo.startDepth = Mathf.Lerp(waveInfo.startDepth, headDepth, depthIncreaseFilter * Time.deltaTime);
            }
            else
            {
                waveInfo.startDepth = Mathf.Lerp(waveInfo.startDepth, headDepth, depthDecreaseFilter * Time.deltaTime);
            }

            depthPoint.x = waveInfo.endPos;
            headDepth = GetDepth(depthPoint);
            if (waveInfo.endDepth < headDepth)
            {
                waveInfo.endDepth = Mathf.Lerp(waveInfo.endDepth, headDepth, depthIncreaseFilter * Time.deltaTime);
            }
            else
            {
                waveInfo.endDepth = Mathf.Lerp(waveInfo.endDepth, headDepth, depthDecreaseFilter * Time.deltaTime);
            }
        }

        if (waveRemoveCount > 0)
        {
            m_waveInfoList.RemoveRange(0, waveRemoveCount);
        }

        int iterations = 0;
        int maxIterations = 100;

        // Create new wave infos from the queue
        while (m_currentWaveEndPos < segmentsEndPos)
        {
            // When the bag empties, it is refilled and reshuffled.
            if (m_waveParamsQueue.Count == 0)
            {
                ShuffleWaveParams();
            }

            if (m_currentWaveParamsCount <= 0)
            {
                m_currentWaveParams = m_waveParamsQueue[0];
                // The int Random.Range excludes countMax, so a run has between countMin and
                // countMax - 1 waves.
                m_currentWaveParamsCount = UnityEngine.Random.Range(m_currentWaveParams.countMin, m_currentWaveParams.countMax);
                m_waveParamsQueue.RemoveAt(0);
            }

            // Params whose criteria reject the current x lose the rest of their run, and the next
            // params are popped on the next pass.
            if (m_currentWaveParams.CheckCriteria(Mathf.Max(0f, m_currentWaveEndPos)))
            {
                WaveInfo waveInfo = new WaveInfo();
                waveInfo.startPos = m_currentWaveEndPos;
                // Uses the int Random.Range, so lengthMax is excluded. The new wave starts at the
                // previous wave's end depth and measures the ground at its own end.
                waveInfo.length = UnityEngine.Random.Range(m_currentWaveParams.lengthMin, m_currentWaveParams.lengthMax);
                waveInfo.amplitude = UnityEngine.Random.Range(m_currentWaveParams.amplitudeMin, m_currentWaveParams.amplitudeMax);
                waveInfo.peakOffset = UnityEngine.Random.Range(m_currentWaveParams.peakOffsetMin, m_currentWaveParams.peakOffsetMax);
                waveInfo.waveParams = m_currentWaveParams;
                m_currentWaveEndPos += waveInfo.length;
                waveInfo.endPos = m_currentWaveEndPos;
                waveInfo.startDepth = headDepth;
                depthPoint.x = waveInfo.endPos;
                waveInfo.endDepth = headDepth = GetDepth(depthPoint);
                m_waveInfoList.Add(waveInfo);

                m_currentWaveParamsCount--;
            }
            else
            {
                m_currentWaveParamsCount = 0;
            }

            // Caps spawns at 100 per frame, so a long gap, as after Reset, is filled over several
            // frames, and repeated rejections cannot loop forever.
            if (++iterations >= maxIterations)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Builds the tsunami head profile in window coordinates, writes it into the tsunami plane
    /// mesh, then places the front effects. Without a Tsunami, the head goes to -m_farMeshLeftWidth
    /// with zero height, left of the window.
    /// </summary>
    private void UpdateTsunami()
    {
        float tsunamiPosX = -m_farMeshLeftWidth;
        float tsunamiHeight = 0f;
        float tsunamiFarHeight = 0f;

        if (Tsunami.Instance)
        {
            // Position of the tsunami relative to the window's left edge, capped at the far right
            // extent.
            tsunamiPosX = Tsunami.Instance.transform.position.x - (transform.position.x - m_closeMeshLeftWidth);
            tsunamiPosX = Mathf.Min(tsunamiPosX, m_farMeshRightWidth);

            tsunamiHeight = Tsunami.Instance.CurrentHeight + Tsunami.Instance.CurrentHeightOffset;
            tsunamiFarHeight = Tsunami.Instance.CurrentHeight;
        }

        m_tsunamiPosX = transform.position.x - m_closeMeshLeftWidth + tsunamiPosX;

        Vector3[] vertices = m_tsunamiMesh.vertices;
        Vector2[] uvs = m_tsunamiMesh.uv;
        // Columns 0 and 1 form the back edge at -m_farMeshLeftWidth: the near vertex takes the
        // full height, and the far one is scaled by tsunamiFarScale.
        vertices[0].y = vertices[1].y = tsunamiHeight;
        vertices[1].y = tsunamiHeight * tsunamiFarScale;
        // Head segments occupy logical indices [offset, head index). Example: width 1, 11 head
        // segments and the tsunami at 12.3 give head index 13, offset 2 and a first normalized
        // index of 1 - 0.7 / 11 ≈ 0.94, falling by 1/11 per segment and clamped at 0.
        float floatIndex = tsunamiPosX / segmentWidth;
        int tsunamiHeadPosIndex = Mathf.CeilToInt(floatIndex);
        m_tsunamiHeadSegmentOffset = tsunamiHeadPosIndex - m_tsunamiHeadSegmentCount;
        float posx = segmentWidth * m_tsunamiHeadSegmentOffset - m_closeMeshLeftWidth;
        float normalizedIndexScale = 1f / m_tsunamiHeadSegmentCount;
        float normalizedIndex = 1f - (tsunamiHeadPosIndex - floatIndex) * normalizedIndexScale;

        int v = 2;
        for (int i = 0; i < m_tsunamiHeadSegmentCount; i++)
        {
            // Sine ease of the normalized index: 1 gives full height and 0 gives none, so the head
            // is highest at its left and falls to zero at the front on the right.
            float tsunamiRatio = (Mathf.Sin((normalizedIndex - 0.5f) * Mathf.PI) + 1f) * 0.5f;

            m_tsunamiHeadSegments[i].pos = tsunamiHeight * tsunamiRatio;
            m_tsunamiHeadSegments[i].offset = normalizedIndex * normalizedIndex * tsunamiSkewOffset;
            m_tsunamiHeadSegments[i].farPos = tsunamiFarHeight * tsunamiRatio;
            m_tsunamiHeadSegments[i].tsunamiRatio = tsunamiRatio;

            // Near vertices take farPos, and far vertices take farPos × tsunamiFarScale; both
            // share the skewed x.
            vertices[v].y = m_tsunamiHeadSegments[i].farPos;
            vertices[v].x = vertices[v + 1].x = posx + m_tsunamiHeadSegments[i].offset;
            vertices[v + 1].y = m_tsunamiHeadSegments[i].farPos * tsunamiFarScale;

            uvs[v].x = uvs[v + 1].x = 1f - m_tsunamiHeadSegments[i].tsunamiRatio;

            posx += segmentWidth;
            normalizedIndex = Mathf.Max(0, normalizedIndex - normalizedIndexScale);
            v += 2;
        }
        m_tsunamiMesh.vertices = vertices;
        m_tsunamiMesh.uv = uvs;

        // Bounds are set by hand, from the far-left edge to just past the head and up to the
        // tsunami height.
        Bounds bounds = m_tsunamiMesh.bounds;
        bounds.SetMinMax(new Vector3(-m_farMeshLeftWidth, 0, -surfaceExtrudeHalfWidth),
            new Vector3(posx, tsunamiHeight, planeDistance));
        m_tsunamiMesh.bounds = bounds;

        // tsunami front effects
        if (tsunamiHeadPosIndex > 0)
        {
            m_tsunamiFrontEffectsInstance.SetActive(true);

            // determines the height of the tsunami head by checking the height of the ground at the top of the wave
            // then searches down checking the ground at each head segment
            float headGroundHeight = 0f;
            // Starts at the world x just past the head's last column; ground at or below zero
            // there takes the effects directly.
            Vector3 groundCheckPoint = new Vector3(transform.position.x + posx, 0f);
            PhysicsManager.Instance.GetGroundHeight(groundCheckPoint, ref headGroundHeight);
            // if there is a hole near the top of the wave, put the vfx there
            if (headGroundHeight <= 0)
            {
                m_tsunamiFrontEffectsInstance.transform.position = groundCheckPoint;
            }
            else
            {
                // headIndex starts at the last near vertex and steps back one column per pass. A
                // failed ground query ends the walk and leaves the effects where they were.
                int headIndex = vertices.Length - 2;
                for (int i = 0; i < m_tsunamiHeadSegmentCount; i++)
                {
                    Vector3 point0 = groundCheckPoint;
                    point0.x -= segmentWidth;
                    point0.y = vertices[headIndex].y;
                    float groundHeight0 = 0f;
                    // check below the tsunami head
                    if (PhysicsManager.Instance.GetGroundHeight(point0, ref groundHeight0))
                    {
                        // if the wave is above the ground here, put the vfx where it meets the ground
                        if (point0.y >= groundHeight0)
                        {
                            Vector3 intersection = point0;

                            GeometryUtils.LineLineIntersection2D(groundCheckPoint, point0, new Vector3(groundCheckPoint.x, headGroundHeight), 
                                                                 new Vector3(point0.x, groundHeight0), ref intersection);

                            m_tsunamiFrontEffectsInstance.transform.position = intersection;
                            break;
                        }
                        else
                        {
                            // still need to go deeper to find the front of the wave
                            groundCheckPoint = point0;
                            headGroundHeight = groundHeight0;
                        }

                        headIndex -= 2;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            m_tsunamiFrontEffectsInstance.SetActive(false);
        }
    }

    /// <summary>
    /// Writes every segment from left to right. Segments up to the end of the tsunami head copy the
    /// head profile; the rest take the shape of the wave covering them, faded in over
    /// tsunamiSmoothDistance after the head. With no waves it returns, and the segments keep last
    /// frame's values.
    /// </summary>
    private void UpdateSegments()
    {
        float position = 0f;
        float offset = 0f;
        float amplitudeScale = 1f;
        float peakScale = 1f;
        float peakOffset = 0.5f;
        float depth = 0f;
        bool waveInfoChanged = false;
        float percent = 0f;
        float posx = transform.position.x - m_closeMeshLeftWidth;
        int waveInfoIndex = 0;
        int tsunamiHeadEndIndex = m_tsunamiHeadSegmentOffset + m_tsunamiHeadSegmentCount;
        int segmentIndex = m_firstSegmentIndex;

        if (m_waveInfoList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < m_segmentCount; i++)
        {
            // Takes waves in order, reusing the last one if the window is not yet covered;
            // advances at most one wave per segment, so each wave must be at least segmentWidth long.
            if (waveInfoIndex < m_waveInfoList.Count - 1 && posx >= m_waveInfoList[waveInfoIndex].endPos)
            {
                waveInfoIndex++;
                waveInfoChanged = false;
            }
            WaveInfo waveInfo = m_waveInfoList[waveInfoIndex];

            // Shape parameters depend only on the wave, so they are worked out once per wave.
            if (!waveInfoChanged)
            {
                depth = Mathf.Min(waveInfo.startDepth, waveInfo.endDepth);
                float segmentDepthDelta = waveInfo.endDepth - waveInfo.startDepth;

                float dDepthLerp = 1f;

                // Depth growing toward the wave's end pulls the peak exponent from maxPeakScale
                // toward minPeakScale; a level or shallowing wave keeps maxPeakScale. The wave's
                // random peakOffset is then added.
                peakScale = Mathf.Lerp(maxPeakScale, minPeakScale, dDepthLerp * Mathf.Clamp01(segmentDepthDelta / maxDepthDeltaForPeak)) + waveInfo.peakOffset;

                // Makes peakOffset^peakScale equal 0.5, so the phase below is π at the wave's
                // start and end (a trough of height 0) and 0 at percent = peakOffset (a crest of
                // height 2 × amplitudeScale). Example: peakScale 1 puts the crest halfway;
                // peakScale 0.5 gives 0.25, a quarter of the way in.
                peakOffset = Mathf.Pow(0.5f, 1f / peakScale);

                waveInfoChanged = true;
            }

            if (i < tsunamiHeadEndIndex)
            {
                // Segments left of the head copy its first entry, so the water behind the tsunami
                // stays at its full height.
                int tsunamiSegmentIndex = Mathf.Max(0, i - m_tsunamiHeadSegmentOffset);
                {
                    m_segments[segmentIndex].pos = m_tsunamiHeadSegments[tsunamiSegmentIndex].pos;
                    m_segments[segmentIndex].offset = m_tsunamiHeadSegments[tsunamiSegmentIndex].offset;
                    m_segments[segmentIndex].farPos = m_tsunamiHeadSegments[tsunamiSegmentIndex].farPos;
                    m_segments[segmentIndex].tsunamiRatio = m_tsunamiHeadSegments[tsunamiSegmentIndex].tsunamiRatio;
                }
            }
            else
            {
                // Example: width 1, smooth distance 20 and five segments past the head give 0.25.
                float scale = Mathf.Min(1f, segmentWidth * (i - tsunamiHeadEndIndex) / tsunamiSmoothDistance);

                if (waveInfo.amplitude > maxShallowWaveAmplitude)
                {
                    float depthScale = 0.25f;
                    float x = depth;
                    // Example: maxShallowWaveAmplitude 1, amplitude 3 and depth 4 give 1 + min(1,
                    // 2) = 2.
                    amplitudeScale = maxShallowWaveAmplitude + Mathf.Min(x * depthScale, waveInfo.amplitude - maxShallowWaveAmplitude);
                }
                else
                {
                    amplitudeScale = waveInfo.amplitude;
                }

                percent = (posx - waveInfo.startPos) / waveInfo.length;
                // Keeps only the fraction, so a segment beyond the last wave's end, while the
                // window is not yet covered, repeats that wave's shape.
                percent = percent - Mathf.Floor(percent);

                float lerp = 0f;
                if (percent <= peakOffset)
                {
                    lerp = 2f * Mathf.PI * Mathf.Pow(-percent + peakOffset, peakScale);
                }
                else
                {
                    lerp = 2f * Mathf.PI * Mathf.Pow(-percent + peakOffset + 1f, peakScale);
                }

                position = Mathf.Cos(lerp);
                // Sway is zero at crest and trough.
                offset = waveOffsetScale * Mathf.Sin(lerp);

                // Shifts the cosine from -1..1 up to 0..2 × amplitudeScale.
                position = amplitudeScale + position * amplitudeScale;

                m_segments[segmentIndex].pos = position * scale;
                m_segments[segmentIndex].offset = offset * scale;
                m_segments[segmentIndex].farPos = 0;
                m_segments[segmentIndex].tsunamiRatio = 0;
            }

            posx += segmentWidth;
            segmentIndex++;
            if (segmentIndex >= m_segmentCount)
            {
                segmentIndex = 0;
            }
        }
    }

    /// <summary>
    /// Copies segment state into the foreground and surface vertices in logical order, sets vertex
    /// colours for the tsunami tint and a ping-pong texture U, and sets the mesh bounds by hand.
    /// </summary>
    private void UpdateMesh()
    {
        int segmentIndex = m_firstSegmentIndex;
        // U runs from 0 to 1 over width segments and back again, tied to grid position so the
        // texture stays with world x as the window scrolls. Example: width 100 and a grid index of
        // 150 modulo 200 give 100 - 50 = 50, counting down.
        int width = Mathf.RoundToInt(surfaceTextureTileDistance / segmentWidth);
        int dir = 1;
        int rwidth = Mathf.RoundToInt((transform.position.x - m_closeMeshLeftWidth) / segmentWidth + m_segmentCount * 2) % (width * 2);
        if (rwidth > width)
        {
            rwidth = width - (rwidth - width);
            dir = -1;
        }

        float segmentHeight = 0;
        float maxHeight = 0f;
        float h0 = 60f;
        float h1 = 100f;
        Color[] colors = m_foregroundMesh.colors;

        int v = 0;
        int vs = 0;

        float segmentPosX = transform.position.x - m_closeMeshLeftWidth;

        for (int i = 0; i < m_segmentCount; i++)
        {
            segmentHeight = m_segments[segmentIndex].pos + surfaceOffset;
            if (segmentHeight > maxHeight)
                maxHeight = segmentHeight;
            m_foregroundVertices[v].y = segmentHeight;
            // The bottom vertex keeps its x from setup, so the sway moves only the top edge.
            m_foregroundVertices[v].x = m_foregroundVertices[v + 1].x + m_segments[segmentIndex].offset;

            float segmentDelta = m_tsunamiPosX - segmentPosX;
            // The tint fades with distance behind the tsunami front: full up to 60 units, a
            // quarter at 110 (ramp 0.5 squared), and none past 160. It also scales with
            // tsunamiRatio.
            float ramp = 1f - Mathf.Clamp01((segmentDelta - h0) / h1);
            colors[v] = colors[v + 1] = Color.white * (m_segments[segmentIndex].tsunamiRatio * (ramp * ramp));

            // Per segment the surface has three vertices: vs at the far edge with the back height,
            // vs+1 twice surfaceExtrudeHalfWidth behind the foreground at the water height, and
            // vs+2 equal to the foreground top vertex.
            m_surfaceVertices[vs + 1].x = m_foregroundVertices[v].x;
            m_surfaceVertices[vs + 1].y = segmentHeight;
            m_surfaceVertices[vs + 1].z = m_foregroundVertices[v].z + surfaceExtrudeHalfWidth * 2;
            m_surfaceVertices[vs + 2] = m_foregroundVertices[v];
            m_surfaceVertices[vs].x = m_foregroundVertices[v].x;
            m_surfaceVertices[vs].y = m_segments[segmentIndex].farPos;

            m_surfaceUVs[vs].x = m_surfaceUVs[vs + 1].x = m_surfaceUVs[vs + 2].x = (float)rwidth / (float)width;

            v += 2;
            vs += 3;
            rwidth += dir;
            // At either end of the sweep U reverses, stepping width-1, width, width-1 at the top
            // and 1, 0, 1 at the bottom.
            if (rwidth > width)
            {
                dir = -1;
                rwidth = width - 1;
            }
            else if (rwidth < 0)
            {
                rwidth = 1;
                dir = 1;
            }

            if (++segmentIndex >= m_segmentCount)
            {
                segmentIndex = 0;
            }
            segmentPosX += segmentWidth;
        }

        m_foregroundMesh.vertices = m_foregroundVertices;
        m_foregroundMesh.colors = colors;
        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;

        // Foreground bounds are flat in z at the front plane; surface bounds reach back to
        // surfaceDistance. maxHeight starts at 0, so the top is never below 0.
        Bounds bounds = m_foregroundMesh.bounds;
        bounds.SetMinMax(new Vector3(-m_closeMeshLeftWidth, -segmentDepth, -surfaceExtrudeHalfWidth),
            new Vector3(m_closeMeshRightWidth, maxHeight, -surfaceExtrudeHalfWidth));
        m_foregroundMesh.bounds = bounds;
        bounds.SetMinMax(new Vector3(-m_closeMeshLeftWidth, -segmentDepth, -surfaceExtrudeHalfWidth),
            new Vector3(m_closeMeshRightWidth, maxHeight, surfaceDistance));
        m_surfaceMesh.bounds = bounds;
    }

    /// <summary>
    /// The child sits at the ocean's local origin, so mesh vertices are in ocean space and follow
    /// TrackCamera's moves.
    /// </summary>
    private void AddChildMesh(Mesh mesh, Material material)
    {
        GameObject go = new GameObject(mesh.name);
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;

        MeshFilter mf = go.AddComponent<MeshFilter>();
        mf.mesh = mesh;
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        mr.material = material;
    }

    /// <summary>
    /// Two vertices per segment: a top one at MaxWaveHeight until UpdateMesh sets it, and a bottom
    /// one at -segmentHeight. Each neighbouring pair is joined into two triangles.
    /// </summary>
    protected void SetupForegroundMesh()
    {
        int vertexCount = m_segmentCount * 2;
        int triangleVertexCount = vertexCount * 6;
        m_foregroundVertices = new Vector3[vertexCount];
        int[] triangles = new int[triangleVertexCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];

        int index = 0;
        int triIndex = 0;
        float width = -m_closeMeshLeftWidth;
        for (int i = 0; i < m_segmentCount; i++)
        {
            m_foregroundVertices[index].x = width;
            m_foregroundVertices[index].y = MaxWaveHeight;
            m_foregroundVertices[index].z = -surfaceExtrudeHalfWidth;
            uvs[index].x = (float)i / (float)m_segmentCount;
            uvs[index].y = 1f;
            index++;

            m_foregroundVertices[index].x = width;
            m_foregroundVertices[index].y = -segmentHeight;
            m_foregroundVertices[index].z = -surfaceExtrudeHalfWidth;
            uvs[index].x = (float)i / (float)m_segmentCount;
            uvs[index].y = 0f;
            index++;

            width += segmentWidth;
        }

        for (int i = 0; i < vertexCount - 2; i += 2)
        {
            // Quad between columns: (top i, top i+1, bottom i) and (bottom i, top i+1, bottom
            // i+1).
            triangles[triIndex++] = i;
            triangles[triIndex++] = i + 2;
            triangles[triIndex++] = i + 1;
            triangles[triIndex++] = i + 1;
            triangles[triIndex++] = i + 2;
            triangles[triIndex++] = i + 3;
        }

        m_foregroundMesh = new Mesh();
        m_foregroundMesh.name = "ForegroundMesh";
        m_foregroundMesh.vertices = m_foregroundVertices;
        m_foregroundMesh.uv = uvs;
        m_foregroundMesh.triangles = triangles;
        m_foregroundMesh.colors = colors;

        AddChildMesh(m_foregroundMesh, material);
    }

    /// <summary>
    /// Three vertex rows per segment: the far edge at z surfaceDistance (V 1), a middle row (V
    /// equal to twice surfaceExtrudeHalfWidth over surfaceDistance) and the front row (V 0), with
    /// two quads between neighbouring segments. Only the far row's z is set here; UpdateMesh sets
    /// the rest.
    /// </summary>
    protected void SetupSurfaceMesh()
    {
        int vertexCount = m_segmentCount * 3;
        int triangleVertexCount = vertexCount * 12;
        m_surfaceVertices = new Vector3[vertexCount];
        int[] triangles = new int[triangleVertexCount];
        m_surfaceUVs = new Vector2[vertexCount];

        int index = 0;
        int triIndex = 0;
        float halfSurfaceWidth = surfaceExtrudeHalfWidth * 2;
        float uvx = halfSurfaceWidth / surfaceDistance;
        float width = -m_closeMeshLeftWidth;
        float uvxx = 0f;
        float uvdelta = 1f / m_segmentCount;
        for (int i = 0; i < m_segmentCount; i++)
        {
            m_surfaceVertices[index].x = width;
            m_surfaceVertices[index].z = surfaceDistance;
            m_surfaceUVs[index].x = uvxx;
            m_surfaceUVs[index].y = 1f;
            index++;

            m_surfaceVertices[index].x = width;
            m_surfaceVertices[index].y = MaxWaveHeight;
            m_surfaceUVs[index].x = uvxx;
            m_surfaceUVs[index].y = uvx;
            index++;

            m_surfaceVertices[index].x = width;
            m_surfaceVertices[index].y = MaxWaveHeight;
            m_surfaceUVs[index].x = uvxx;
            m_surfaceUVs[index].y = 0f;
            index++;
            uvxx += uvdelta;

            width += segmentWidth;
        }

        for (int i = 0; i < m_segmentCount - 1; i++)
        {
            int j = i * 3;
            triangles[triIndex++] = j;
            triangles[triIndex++] = j + 3;
            triangles[triIndex++] = j + 1;
            triangles[triIndex++] = j + 1;
            triangles[triIndex++] = j + 3;
            triangles[triIndex++] = j + 4;
            triangles[triIndex++] = j + 1;
            triangles[triIndex++] = j + 4;
            triangles[triIndex++] = j + 2;
            triangles[triIndex++] = j + 2;
            triangles[triIndex++] = j + 4;
            triangles[triIndex++] = j + 5;
        }

        m_surfaceMesh = new Mesh();
        m_surfaceMesh.name = "SurfaceMesh";
        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;
        m_surfaceMesh.triangles = triangles;

        AddChildMesh(m_surfaceMesh, surfaceMaterial);
    }

    /// <summary>
    /// Static quad at z surfaceDistance spanning the close width, from -segmentDepth up to 0.
    /// </summary>
    protected void SetupBackgroundMesh()
    {
        Vector3[] vertices = new Vector3[4];
        int[] triangles = new int[6];
        Vector2[] uvs = new Vector2[4];

        vertices[0] = new Vector3(-m_closeMeshLeftWidth, -segmentDepth, surfaceDistance);
        vertices[1] = new Vector3(-m_closeMeshLeftWidth, 0f, surfaceDistance);
        vertices[2] = new Vector3(m_closeMeshRightWidth, -segmentDepth, surfaceDistance);
        vertices[3] = new Vector3(m_closeMeshRightWidth, 0f, surfaceDistance);

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 1;
        triangles[4] = 3;
        triangles[5] = 2;

        uvs[0] = new Vector2(0f, 0f);
        uvs[1] = new Vector2(0f, 1f);
        uvs[2] = new Vector2(1f, 0f);
        uvs[3] = new Vector2(1f, 1f);

        m_backgroundMesh = new Mesh();
        m_backgroundMesh.name = "BackgroundMesh";
        m_backgroundMesh.vertices = vertices;
        m_backgroundMesh.triangles = triangles;
        m_backgroundMesh.uv = uvs;
        
        AddChildMesh(m_backgroundMesh, backgroundMaterial);
    }

    protected void SetupTsunamiMesh()
    {
        // One head segment per segmentWidth of head length, plus one; lengths 10 and 1 give 11.
        m_tsunamiHeadSegmentCount = Mathf.CeilToInt(tsunamiHeadLength / segmentWidth) + 1;
        m_tsunamiHeadSegments = new Segment[m_tsunamiHeadSegmentCount];

        // One extra column pair holds the back edge at the far left. Every pair starts there, and
        // UpdateTsunami moves the head pairs into place.
        int vertexPairCount = m_tsunamiHeadSegmentCount + 1;
        int vertexCount = vertexPairCount * 2;
        int[] triangles = new int[(vertexCount - 2) * 3];

        int triIndex = 0;
        for (int i = 0; i < vertexCount - 2; i += 2)
        {
            triangles[triIndex++] = i;
            triangles[triIndex++] = i + 1;
            triangles[triIndex++] = i + 2;
            triangles[triIndex++] = i + 2;
            triangles[triIndex++] = i + 1;
            triangles[triIndex++] = i + 3;
        }

        Vector3[] vertices = new Vector3[vertexCount];
        Vector2[] uvs = new Vector2[vertexCount];

        float posx = -m_farMeshLeftWidth;
        vertices[0] = new Vector3(posx, 0f, surfaceDistance);
        vertices[1] = new Vector3(posx, 0f, planeDistance);
        uvs[0] = new Vector2(0f, 0f);
        uvs[1] = new Vector2(0f, 1f);

        // Initial U steps up from 0 by 1 / (pairs - 1) across the head pairs; UpdateTsunami
        // replaces it with 1 - tsunamiRatio.
        float uvDelta = 1f / (vertexPairCount - 1);
        float uvOffset = 0;
        for (int i = 2; i < vertexCount; i += 2)
        {
            vertices[i] = vertices[0];
            vertices[i + 1] = vertices[1];

            uvs[i] = new Vector2(uvOffset, 0f);
            uvs[i + 1] = new Vector2(uvOffset, 1f);

            uvOffset += uvDelta;
        }

        m_tsunamiMesh = new Mesh();
        m_tsunamiMesh.name = "TsunamiMesh";
        m_tsunamiMesh.vertices = vertices;
        m_tsunamiMesh.triangles = triangles;
        m_tsunamiMesh.uv = uvs;

        AddChildMesh(m_tsunamiMesh, tsunamiPlaneMaterial);
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sizes the window to cover the close width; half widths of 35.2 and 35.2 with width 1 give
    /// ceil(70.4) = 71 segments. The meshes need this count, UpdateTsunami needs the front effects
    /// instance, and height queries need m_segments, which is allocated here.
    /// </summary>
    void Start()
    {
        MainCamera camera = MainCamera.Instance;
        camera.GetMaximumWorldWidth(surfaceDistance, out m_closeMeshLeftWidth, out m_closeMeshRightWidth);
        camera.GetMaximumWorldWidth(planeDistance, out m_farMeshLeftWidth, out m_farMeshRightWidth);

        m_segmentCount = Mathf.CeilToInt((m_closeMeshLeftWidth + m_closeMeshRightWidth) / segmentWidth);

        SetupForegroundMesh();
        SetupSurfaceMesh();
        SetupBackgroundMesh();
        SetupTsunamiMesh();

        m_tsunamiFrontEffectsInstance = TransformUtils.Instantiate(tsunamiFrontEffects, transform);
        m_tsunamiFrontEffectsInstance.SetActive(false);

        m_segments = new Segment[m_segmentCount];
        m_firstSegmentIndex = 0;
        m_speed = initialSpeed;
    }

    void FixedUpdate()
    {

    }

    /// <summary>
    /// Runs after every Update, so the camera has already moved this frame. Step order matters
    /// because each step reads what the previous one wrote; for example, UpdateSegments uses the
    /// head offset set by UpdateTsunami.
    /// </summary>
    void LateUpdate()
    {
        TrackCamera();
        UpdateWaves();
        UpdateTsunami();
        UpdateSegments();
        UpdateMesh();
    }
}
