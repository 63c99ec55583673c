/*
 * Base for model decorations that animate nodes of a ModelMesh from ground raycasts. Awake finds
 * the mesh and asks the subclass to locate its nodes; only if all are found does it cache their
 * initial transforms. OnEnable resets the subclass variables, and FixedUpdate calls
 * UpdateTransforms only when the model is valid. Subclasses gate their motion on IsEngineStarted,
 * which the model event named modelEventEngineStart sets and OnDisable clears. Ground queries go
 * through PhysicsManager's one-element result buffer, so only the nearest hit is ever seen.
 */
using UnityEngine;

public abstract class ModelPhysics : ModelDecoration
{
    [Header("General")]
    public LayerMask groundRaycastLayerMask;

    private ModelMesh m_modelMesh;
    private bool m_modelIsValid;
    private bool m_isEngineStarted;

    protected ModelMesh ModelMesh
    {
        get { return m_modelMesh; }
    }
    protected bool ModelIsValid
    {
        get { return m_modelIsValid; }
    }
    protected bool IsEngineStarted
    {
        get { return m_isEngineStarted; }
    }

    [Header("Model Events")]
    public string modelEventEngineStart = "engine_start";

    public override ModelDecorationCategory Category
    {
        get { return ModelDecorationCategory.Physics; }
    }

    public abstract bool IsOnGround
    {
        get;
    }

    /// <summary>
    /// Converts a world point into this object's local space; GetModelDir is the direction version
    /// and ignores translation.
    /// </summary>
    protected Vector3 GetModelPos(Vector3 worldPos)
    {
        return transform.InverseTransformPoint(worldPos);
    }

    protected Vector3 GetModelDir(Vector3 worldDir)
    {
        return transform.InverseTransformDirection(worldDir);
    }

    /// <summary>
    /// Casts from start shifted by range.min for a length of range.max - range.min. The hit
    /// distance is then re-based to start and clamped into the range. Example: with range
    /// -0.15..0.15, a hit 0.1 along the ray gives -0.05. On a miss both ref values keep what the
    /// caller passed, so callers pre-load defaults.
    /// </summary>
    protected bool GetGroundDistanceAndNormal(Vector3 start, Vector3 dir, FloatRange range, ref float distance, ref Vector2 normal)
    {
        start += dir * range.min;
        float length = range.max - range.min;

        int numHits = Physics2D.RaycastNonAlloc(start, dir, PhysicsManager.Instance.RaycastResults, length, groundRaycastLayerMask);
        if (numHits > 0)
        {
            RaycastHit2D result = PhysicsManager.Instance.RaycastResults[0];
            distance = range.Clamp(result.distance + range.min);
            normal = result.normal;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unshifted variant: the reported distance is the raw hit distance from start.
    /// </summary>
    protected bool GetGroundDistanceAndNormal(Vector3 start, Vector3 dir, float length, ref float distance, ref Vector2 normal)
    {
        int numHits = Physics2D.RaycastNonAlloc(start, dir, PhysicsManager.Instance.RaycastResults, length, groundRaycastLayerMask);
        if (numHits > 0)
        {
            RaycastHit2D result = PhysicsManager.Instance.RaycastResults[0];
            distance = result.distance;
            normal = result.normal;
            return true;
        }

        return false;
    }

    protected abstract bool FindNodeTransforms();
    protected abstract void CacheInitialTransformStates();
    protected abstract void InitialiseVariables();
    protected abstract void UpdateTransforms(float deltaTime);

    private void OnModelEvent(ModelMesh.ModelEvent ev)
    {
        // Only the engine-start event name is acted on; once set, the flag stays true until
        // OnDisable.
        if (ev.name == modelEventEngineStart)
        {
            m_isEngineStarted = true;
        }
    }

    private void Awake()
    {
        m_modelMesh = GetComponent<ModelMesh>();
        if (!m_modelMesh)
        {
            return;
        }

        // Initial states are cached only after every node is found, because the subclass caching
        // dereferences those transforms.
        m_modelIsValid = FindNodeTransforms();
        if (!m_modelIsValid)
        {
            return;
        }

        CacheInitialTransformStates();
    }

    private void OnEnable()
    {
        // Runs on every enable, whether or not the model was found valid, so subclass resets must
        // only touch their own fields.
        InitialiseVariables();
    }

    private void OnDisable()
    {
        m_isEngineStarted = false;
    }

    private void FixedUpdate()
    {
        if (m_modelIsValid)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            UpdateTransforms(Time.deltaTime);
        }
    }
}
