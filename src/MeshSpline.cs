/*
 * Draws the configured meshes at every stored segment along this spline and knocks out destroyable
 * meshes as a threat passes over them. Segment.Initialise turns each segment's local pose into
 * world-space mesh instances with random angle jitter. OnEnable runs it for all segments, clears
 * destruction and subscribes to origin shifts, which then move every cached world position. Each
 * Update tests only the next segment due for destruction against Threat.Instance and, after a run
 * of one or two hits, jumps ahead by a random skip. It then draws every mesh, leaving out
 * destroyable meshes of destroyed segments.
 */
using System.Collections.Generic;
using UnityEngine;


public class MeshSpline : MonoBehaviour
{
    [System.Serializable]
    public class SplineNode
    {
        public Vector2 pos;
        public bool autoTangent;
        public float leftTangent;
        public float rightTangent;
    }

    [System.Serializable]
    public class PrefabConfig
    {
        public GameObject prefab;
        public bool destroyable;
        public Vector3 randomAngleOffset = Vector3.zero;
    }

    [System.Serializable]
    public class Segment
    {
        public Vector3 pos;
        public Quaternion rot = Quaternion.identity;
        public Vector3 scale = Vector3.one;

        public bool IsDestroyed { get; set; }
        public Vector3 WorldPos { get; private set; }
        public Quaternion WorldRot { get; private set; }
        public MeshInstance[] MeshInstances { get; private set; }

        public struct MeshInstance
        {
            public Vector3 worldPos;
            public Quaternion worldRot;
            public Vector3 worldScale;
        }

        public void Initialise(Vector3 basePos, Quaternion baseRot, MeshSplineConfig config)
        {
            // The spline's transform is applied to the segment's local pos and rot; the segment's
            // own scale does not affect WorldPos.
            WorldPos = basePos + baseRot * (pos);
            WorldRot = baseRot * rot;

            // Without a config there are no meshes to place.
            if (!config)
            {
                MeshInstances = new MeshInstance[0];
                return;
            }

            // The array is reused when the mesh count still matches. MeshInstance is a struct, so
            // the element assignments below write into the array in place.
            if (MeshInstances == null || MeshInstances.Length != config.meshes.Length)
            {
                MeshInstances = new MeshInstance[config.meshes.Length];
            }

            for (int i = 0; i < config.meshes.Length; ++i)
            {
                var meshConfig = config.meshes[i];

                var meshLocalPos = meshConfig.position;
                // The mesh offset is scaled per axis before rotation, so position (0,1,0) on a
                // segment scaled (1,2,1) ends up 2 units along the segment's rotated up axis.
                meshLocalPos.x *= scale.x;
                meshLocalPos.y *= scale.y;
                meshLocalPos.z *= scale.z;

                MeshInstances[i].worldPos = WorldPos + (WorldRot * meshLocalPos);
                // Jitter is drawn again on every Initialise, so each OnEnable gives a new tilt; a
                // zero randomAngleOffset gives none.
                Quaternion meshRot = Quaternion.Euler(config.meshes[i].rotation) * Quaternion.Euler(Random.Range(-meshConfig.randomAngleOffset.x, meshConfig.randomAngleOffset.x),
                    Random.Range(-meshConfig.randomAngleOffset.y, meshConfig.randomAngleOffset.y),
                    Random.Range(-meshConfig.randomAngleOffset.z, meshConfig.randomAngleOffset.z));
                MeshInstances[i].worldRot = WorldRot * (meshRot);
                MeshInstances[i].worldScale = new Vector3(scale.x * meshConfig.scale.x, scale.y * meshConfig.scale.y, scale.z * meshConfig.scale.z);
            }
        }

        public void OnOriginChanged(Vector3 offset)
        {
            WorldPos += offset;

            // MeshInstances must already exist, so Initialise has to run before any origin shift
            // reaches this segment.
            for (int i = 0; i < MeshInstances.Length; ++i)
            {
                MeshInstances[i].worldPos += offset;
            }
        }
    }

    // Configuration asset containing all meshes to spawn at specific positions along the spline.
    public MeshSplineConfig config;

    // Standard nodes to spawn along the spline, used to generate the segments.
    public SplineNode[] splineNodes;

    public IntRange destroySegmentSkip = new IntRange(3, 5);

    public GameObject destroyEffectPrefab;

    // Width of the segment.
    public float segmentWidth = 1f;

    // Width of each segment to check for collision. If 0, automatically set to 'segmentWidth'.
    public float collisionSegmentWidth = 1f;

    // Allows to stretch out the last segment, so the whole spline length can be overridden.
    public bool stretchFinalSegment = true;

    // Random number seed for this spline, to ensure consistency between
    // each device.
    public int randomSeed;

    // Generated segments which are spawned at regular intervals along the spline.
    [SerializeField] List<Segment> m_segments = new List<Segment>();

    bool m_destroySegments;
    int m_nextSegmentIndexToDestroy;
    int m_consecutiveSegmentDestroyCountRemaining;

    // Length of the spline, in terms of base along segments can be spawned.
    public float Length
    {
        get
        {
            // An empty node array gives a length of 0; otherwise the length is the last node's x.
            if(splineNodes.Length > 0)
            {
                return splineNodes[splineNodes.Length-1].pos.x;
            }

            return 0;
        }
    }

    public void InitialiseSegmentWorldTransforms()
    {
        var worldPos = transform.position;
        var worldRot = transform.rotation;

        for (int i = 0; i < m_segments.Count; ++i)
        {
            // A null config is passed through, and each segment then gets an empty MeshInstances
            // array.
            m_segments[i].Initialise(worldPos, worldRot, config);
        }
    }

    // Draw all of the segment meshes in world space.
    void DrawSegmentMeshes()
    {
        var layer = gameObject.layer;
        var matrix = Matrix4x4.identity;

        for (int i = 0; i < m_segments.Count; ++i)
        {
            var segment = m_segments[i];
            
            // MeshInstances is indexed by config mesh index, which relies on Initialise having
            // sized it to config.meshes.
            for (int j = 0; j < config.meshes.Length; ++j)
            {
                var meshData = config.meshes[j];

                if(segment.IsDestroyed && meshData.destroyable)
                {
                    continue;
                }

                matrix.SetTRS(segment.MeshInstances[j].worldPos, segment.MeshInstances[j].worldRot, segment.MeshInstances[j].worldScale);
                Graphics.DrawMesh(meshData.mesh, matrix, meshData.material, layer);
            }
        }
    }

    void OnLocationOriginChanged(Vector3 offset)
    {
        for (int i = 0; i < m_segments.Count; ++i)
        {
            m_segments[i].OnOriginChanged(offset);
        }
    }

    void Awake()
    {
        m_destroySegments = false;

        if (!config)
        {
            return;
        }

        // Destruction tracking is switched on if at least one mesh is destroyable; otherwise
        // Update skips the threat check.
        for (int i = 0; i < config.meshes.Length; ++i)
        {
            if (config.meshes[i].destroyable)
            {
                m_destroySegments = true;
            }
        }
    }

    void OnEnable()
    {
        if (m_destroySegments)
        {
            // The first destroyed segment comes a random skip from the start, and the first run is
            // one segment long.
            m_nextSegmentIndexToDestroy = destroySegmentSkip.GetRandomValue();
            m_consecutiveSegmentDestroyCountRemaining = 1;
        }

        // Segments are initialised before subscribing, so an origin shift never reaches a segment
        // without mesh instances.
        InitialiseSegmentWorldTransforms();

        for(int i = 0; i < m_segments.Count; ++i)
        {
            m_segments[i].IsDestroyed = false;
        }

        Location.OriginChanged += OnLocationOriginChanged;
    }

    void OnDisable()
    {
        Location.OriginChanged -= OnLocationOriginChanged;
    }

    void Update()
    {
        if(m_destroySegments && Threat.Instance && m_nextSegmentIndexToDestroy < m_segments.Count)
        {
            var segment = m_segments[m_nextSegmentIndexToDestroy];
            // Containment uses the segment's local pos through the current transform, while the
            // effect spawns at the cached WorldPos.
            var pos = transform.TransformPoint(segment.pos);

            // Only this one index is tested each frame; later segments wait until this one is hit.
            if (Threat.Instance.Contains(pos))
            {
                segment.IsDestroyed = true;

                if (destroyEffectPrefab)
                {
                    Pool.Spawn(destroyEffectPrefab, segment.WorldPos, segment.WorldRot);
                }

                // With 2 remaining, index 7 is destroyed, the count drops to 1 and index 8 is
                // next. When 8 is hit the count reaches 0, the index jumps by a skip, and a new
                // run of 1 or 2 begins, since the int Random.Range excludes 3.
                if ((m_consecutiveSegmentDestroyCountRemaining -= 1) <= 0)
                {
                    m_nextSegmentIndexToDestroy += destroySegmentSkip.GetRandomValue();
                    m_consecutiveSegmentDestroyCountRemaining = Random.Range(1, 3);
                }
                else
                {
                    ++m_nextSegmentIndexToDestroy;
                }
            }
        }

        if (config)
        {
            DrawSegmentMeshes();
        }
    }

    void OnDrawGizmos()
    {
        if (config && !Application.isPlaying && m_segments.Count > 0)
        {
            // Only segment 0 is checked, so transforms are built lazily in edit mode when the
            // first segment has none yet.
            if(m_segments[0].MeshInstances == null)
            {
                InitialiseSegmentWorldTransforms();
            }

            for (int i = 0; i < m_segments.Count; ++i)
            {
                var segment = m_segments[i];

                for (int j = 0; j < config.meshes.Length; ++j)
                {
                    var meshData = config.meshes[j];

                    if (meshData.mesh)
                    {
                        Gizmos.DrawMesh(meshData.mesh, segment.MeshInstances[j].worldPos, segment.MeshInstances[j].worldRot, segment.MeshInstances[j].worldScale);
                    }
                }
            }
        }
    }
}
