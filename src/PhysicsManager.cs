/*
 * Scene singleton that answers vertical raycast queries for ground height, surface normal, ceiling
 * distance and caves. Height queries cast straight down, either from a fixed start height at a
 * given x or from a given position, and report the nearest hit; ceiling and cave queries cast up
 * against ceilingLayerMask. All queries reuse the origin fields and two hit buffers that Awake
 * allocates, so Awake must run first. Because each call overwrites the shared buffers, results
 * must be read before the next query; other classes also reuse the one-slot buffer through
 * RaycastResults.
 */
using UnityEngine;

public class PhysicsManager : Singleton<PhysicsManager>
{
    /// <summary>
    /// Origin height for x-only queries; surfaces above it are not found.
    /// </summary>
    private const float GroundRaycastStartHeight = 1000.0f;
    private const float HeightRaycastFudgeOffsetX = -0.01f; // Workaround for Unity bug fix 683359. Using a negative number because it's numerically easier to change all the raycasts than the particular level colliders
    /// <summary>
    /// Capacity of the multi-hit buffer; further hits are dropped.
    /// </summary>
    private const int MaxLowerHeightLayers = 10;

    public LayerMask groundLayerMask;
    public LayerMask ceilingLayerMask;

    private Vector2 m_heightRayOrigin;
    private Vector2 m_heightRayDirection;
    private Vector2 m_ceilingRayDirection;
    private Vector2 m_aboveCaveCheckOffset;
    private RaycastHit2D[] m_heightRaycastResults;
    private RaycastHit2D[] m_lowerHeightRaycastResults;

    public float LateralDragMultiplier { get; set; }
    /// <summary>
    /// The one-element buffer shared with callers; the next query here or elsewhere overwrites it.
    /// </summary>
    public RaycastHit2D[] RaycastResults
    {
        get { return m_heightRaycastResults; }
    }

    private void Start()
    {
    }

    public bool GetGroundHeight(float posX, ref float height)
    {
        return GetDynamicHeight(posX, groundLayerMask, ref height);
    }

    public bool GetDynamicHeight(float posX, LayerMask layerMask, ref float height)
    {
        m_heightRayOrigin.x = posX;
        m_heightRayOrigin.y = GroundRaycastStartHeight;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

        // Unlike the other overloads, this one passes min and max depth of 0, so only colliders at
        // Z depth 0 can be hit.
        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask.value, 0.0f, 0.0f);
        if (numResults > 0)
        {
            // With a single slot, index 0 holds the nearest hit, which is the topmost surface.
            height = m_heightRaycastResults[0].point.y;
            return true;
        }

        return false;
    }

    public bool GetLowestDynamicHeight(float posX, ref float height)
    {
        m_heightRayOrigin.x = posX;
        m_heightRayOrigin.y = GroundRaycastStartHeight;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

        // No layer mask is given, so the Physics2D default raycast layers apply. The last stored
        // hit is the lowest surface found; with more than 10 surfaces, the tenth is returned.
        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_lowerHeightRaycastResults, float.PositiveInfinity);
        if (numResults > 0)
        {
            height = m_lowerHeightRaycastResults[numResults - 1].point.y;
            return true;
        }

        return false;
    }

    public bool GetGroundHeight(Vector2 pos, ref float height)
    {
        return GetDynamicHeight(pos, groundLayerMask, ref height);
    }

    /// <summary>
    /// The cast starts at pos itself, so only surfaces at or below pos can be found.
    /// </summary>
    public bool GetDynamicHeight(Vector2 pos, LayerMask layerMask, ref float height)
    {
        m_heightRayOrigin = pos;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask);
        if (numResults > 0)
        {
            height = m_heightRaycastResults[0].point.y;
            return true;
        }

        return false;
    }

    public bool GetGroundHeightAndNormal(float posX, ref float height, ref Vector2 normal)
    {
        return GetDynamicHeightAndNormal(posX, groundLayerMask, ref height, ref normal);
    }

    public bool GetDynamicHeightAndNormal(float posX, LayerMask layerMask, ref float height, ref Vector2 normal)
    {
        m_heightRayOrigin.x = posX;
        m_heightRayOrigin.y = GroundRaycastStartHeight;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

        // Same downward cast as GetDynamicHeight, also returning the surface normal of the nearest
        // hit.
        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask);
        if (numResults > 0)
        {
            height = m_heightRaycastResults[0].point.y;
            normal = m_heightRaycastResults[0].normal;
            return true;
        }

        return false;
    }

    public bool GetGroundHeightAndNormal(Vector2 pos, ref float height, ref Vector2 normal)
    {
        return GetDynamicHeightAndNormal(pos, groundLayerMask, ref height, ref normal);
    }

    public bool GetDynamicHeightAndNormal(Vector2 pos, LayerMask layerMask, ref float height, ref Vector2 normal)
    {
        m_heightRayOrigin = pos;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask);
        if (numResults > 0)
        {
            height = m_heightRaycastResults[0].point.y;
            normal = m_heightRaycastResults[0].normal;
            return true;
        }

        return false;
    }

    public bool GetDistanceToCeiling(Vector2 pos, ref float distanceToCeiling)
    {
        m_heightRayOrigin = pos;
        // No X offset is applied here. The distance is positive when the ceiling hit lies above
        // pos.
        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_ceilingRayDirection, m_heightRaycastResults, float.PositiveInfinity, ceilingLayerMask);
        if (numResults > 0)
        {
            distanceToCeiling = (m_heightRaycastResults[0].point.y - pos.y);
            return true;
        }

        return false;
    }

    public bool IsPointInCave(Vector2 pos)
    {
        float distanceToCeiling = float.MaxValue;
        if (GetDistanceToCeiling(pos, ref distanceToCeiling))
        {
            // A ceiling hit at exactly pos's height counts as outside a cave, as does no ceiling
            // at all.
            return (distanceToCeiling > 0.0f);
        }

        return false;
    }

    public bool IsPointAboveCave(Vector3 pos)
    {
        m_heightRayOrigin = (Vector2)pos;
        m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;
        // The origin is moved by m_aboveCaveCheckOffset before casting upward.
        m_heightRayOrigin += m_aboveCaveCheckOffset;

        int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_ceilingRayDirection, m_lowerHeightRaycastResults, float.PositiveInfinity, ceilingLayerMask);
        // At least two ceiling hits along the upward cast are needed for a true result.
        return (numResults >= 2);
    }

    public bool IsPositionInOrAboveCave(int posX)
    {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        m_heightRayDirection = new Vector2(0.0f, -1.0f);
        m_ceilingRayDirection = new Vector2(0.0f, 1.0f);
        m_aboveCaveCheckOffset = new Vector2(0.0f, -500.0f);

        // One slot is enough here because every query using this buffer reads only the nearest
        // hit.
        m_heightRaycastResults = new RaycastHit2D[1];
        m_lowerHeightRaycastResults = new RaycastHit2D[MaxLowerHeightLayers];
    }
}
