using UnityEngine;

// Generates a huge skirt of ground which surrounds the player until
// the horizon at 'infinity'. It tracks the camera's world-x position,
// and moves to always surround the camera's position.
public class GroundPlane : MonoBehaviour
{
    // Distance of the near plane edge from the camera.
    public float surfaceDistance = 40f;

    // Distance of the far plane edge from the camera.
    public float planeDistance = 180f;

    // We add some extension out to the left & right, to reduce visual issues.
    public float worldEdgePadding = 2f;

    // Material assigned to the ground.
    public Material planeMaterial;

    // The one and only plane singleton.
    public static GroundPlane Instance;

    /// <summary>
    /// Unused by the shown code.
    /// </summary>
    float m_oceanStartPosX;
    float m_closeMeshLeftWidth;
    float m_closeMeshRightWidth;
    float m_farMeshLeftWidth;
    float m_farMeshRightWidth;

    Mesh m_planeMesh;
    Vector2[] m_planeUVs;
    Material m_planeMaterial;

    /// <summary>
    /// Only x follows the camera; height and depth keep their placed values.
    /// </summary>
    void TrackCamera()
    {
        var pos = transform.position;
        pos.x = Camera.main.transform.position.x;
        transform.position = pos;
    }

    void AddChildMesh(Mesh mesh, Material material)
    {
        var childObject = new GameObject(mesh.name);
        childObject.transform.parent = transform;
        childObject.transform.localPosition = Vector3.zero;
        var meshFilter = childObject.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh;
        var meshRenderer = childObject.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
    }

    void SetupPlaneMesh()
    {
        var vertices = new Vector3[4];
        var normals = new Vector3[4];
        var indices = new int[6];
        m_planeUVs = new Vector2[4];

        // The near edge is surfaceDistance ahead and the far edge planeDistance ahead, each as
        // wide as the camera sees at that depth, giving a trapezoid.
        vertices[0] = new Vector3(-m_closeMeshLeftWidth, 0f, surfaceDistance);
        vertices[1] = new Vector3(-m_farMeshLeftWidth, 0f, planeDistance);
        vertices[2] = new Vector3(m_closeMeshRightWidth, 0f, surfaceDistance);
        vertices[3] = new Vector3(m_farMeshRightWidth, 0f, planeDistance);

        normals[0] = Vector3.up;
        normals[1] = Vector3.up;
        normals[2] = Vector3.up;
        normals[3] = Vector3.up;

        // Winding 0-1-2 and 1-3-2 makes the faces point up, matching the normals, so the ground is
        // visible from above.
        indices[0] = 0;
        indices[1] = 1;
        indices[2] = 2;
        indices[3] = 1;
        indices[4] = 3;
        indices[5] = 2;

        m_planeUVs[0] = new Vector2(0f, 0f);
        m_planeUVs[1] = new Vector2(0f, 1f);
        m_planeUVs[2] = new Vector2(1f, 0f);
        m_planeUVs[3] = new Vector2(1f, 1f);

        m_planeMesh = new Mesh();
        m_planeMesh.name = "PlaneMesh";
        m_planeMesh.vertices = vertices;
        m_planeMesh.normals = normals;
        m_planeMesh.triangles = indices;
        m_planeMesh.uv = m_planeUVs;

        // A material copy is made so changes to it don't touch the shared asset.
        AddChildMesh(m_planeMesh, new Material(planeMaterial));
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        var camera = MainCamera.Instance;

        // Widths are measured once, so later changes to the camera's view or the distances need a
        // restart.
        camera.GetMaximumWorldWidth(surfaceDistance, out m_closeMeshLeftWidth, out m_closeMeshRightWidth);
        camera.GetMaximumWorldWidth(planeDistance, out m_farMeshLeftWidth, out m_farMeshRightWidth);

        SetupPlaneMesh();
    }

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Moving after the camera has updated keeps the plane from lagging a frame behind it.
    /// </summary>
    void LateUpdate()
    {
        TrackCamera();
    }
}
