/*
 * Builds a camera-following backdrop from two child meshes. One is a flat ground trapezoid
 * spanning surfaceDistance to planeDistance, and the other is a vertical sky quad at
 * planeDistance. Start sizes both from the main camera's visible world width and height at those
 * distances, sets ambient light and fog, then builds the meshes, and it disables the component if
 * no MainCamera exists. Each LateUpdate moves the object to the camera's x and, if allowed, a
 * clamped y. It also copies the main camera's projection and rotation to skyCamera and shifts fog
 * distances by the camera's z.
 */
using UnityEngine;

public class SkyBox : Singleton<SkyBox>
{
    public float surfaceDistance = 40;
    public float planeDistance = 180;
    public bool allowVerticalOffset = true;
    public float maxOffsetDown = 0;
    public float maxOffsetUp = 1000;
    public float groundPlaneOffset = 0;

    public Camera skyCamera;

    public Material skyPlaneMaterial;
    public Material groundPlaneMaterial;

    public bool fogEnabled = false;
    public Color fogColour = Color.white;
    public float fogStartDistance = 300.0f;
    public float fogEndDistance = 500.0f;

    public Color ambientColour = Color.black;

    /// <summary>
    /// Left and right widths are kept apart because GetMaximumWorldWidth returns them separately.
    /// Start fills them in before the mesh setup reads them.
    /// </summary>
    private float m_closeMeshLeftWidth;
    private float m_closeMeshRightWidth;

    private float m_farMeshLeftWidth;
    private float m_farMeshRightWidth;
    private float m_farMeshHalfHeight;

    private Mesh m_groundPlaneMesh;
    private Vector2[] m_groundPlaneUVs;

    private Mesh m_skyPlaneMesh;

    private float m_lastTimeRatio;

    public float FarLeftWidth { get { return m_farMeshLeftWidth; } }
    public float FarRightWidth { get { return m_farMeshRightWidth; } }
    public float FarHalfHeight { get { return m_farMeshHalfHeight; } }

    void TrackCamera()
    {
        Camera camera = MainCamera.Instance.GetComponent<Camera>();

        Vector3 skyPosition = transform.position;
        Vector3 cameraPosition = camera.transform.position;

        // The x position follows the camera exactly, so the backdrop never scrolls sideways.
        skyPosition.x = cameraPosition.x;

        if (allowVerticalOffset)
        {               
			skyPosition.y = cameraPosition.y;

            // The result is y = cameraY - clamp(cameraY - startY, -maxOffsetDown, maxOffsetUp).
            // With startY 0, up 1000 and down 0, a camera at y = 300 leaves the sky at 0, and one
            // at y = 1200 puts it at 200. Within the range, the camera moves across the tall sky
            // mesh instead of carrying it along.
            float ypos = Mathf.Clamp(cameraPosition.y - Mission.Instance.StartPos.y, -maxOffsetDown, maxOffsetUp);
            skyPosition.y -= ypos;
        }

		transform.position = skyPosition;

        if (skyCamera)
        {
            skyCamera.projectionMatrix = camera.projectionMatrix;
            skyCamera.transform.rotation = camera.transform.rotation;
        }
    }

    void UpdateFog()
    {
        if (fogEnabled)
        {
            Vector3 cameraPosition = Camera.main.transform.position;
            // Subtracting the camera's z keeps fog starting and ending at fixed world z values for
            // a camera facing +z. For example, a fog start of 300 with the camera at z = -10
            // becomes 310.
            RenderSettings.fogStartDistance = fogStartDistance - cameraPosition.z;
            RenderSettings.fogEndDistance = fogEndDistance - cameraPosition.z;
        }
    }

    void AddChildMesh(Mesh mesh, Material material)
    {
        GameObject node = new GameObject(mesh.name);
        // A zero local position keeps mesh vertices in this object's space, so the meshes follow
        // TrackCamera.
        node.transform.parent = transform;
        node.transform.localPosition = Vector3.zero;

        node.AddComponent<MeshFilter>().mesh = mesh;
        node.AddComponent<MeshRenderer>().material = material;
    }

    void SetupGroundMesh()
    {
        if (!groundPlaneMaterial)
            return;
        
        Vector3[] vertices = new Vector3[4];
        Vector3[] normals = new Vector3[4];
        int[] triangles = new int[6];

        m_groundPlaneUVs = new Vector2[4];

        // Vertices 0 and 2 form the near edge and 1 and 3 the far edge, all at y =
        // groundPlaneOffset. u runs left to right and v runs near to far.
        vertices[0] = new Vector3(-m_closeMeshLeftWidth, groundPlaneOffset, surfaceDistance);
        vertices[1] = new Vector3(-m_farMeshLeftWidth, groundPlaneOffset, planeDistance);
        vertices[2] = new Vector3(m_closeMeshRightWidth, groundPlaneOffset, surfaceDistance);
        vertices[3] = new Vector3(m_farMeshRightWidth, groundPlaneOffset, planeDistance);

        normals[0] = Vector3.up;
        normals[1] = Vector3.up;
        normals[2] = Vector3.up;
        normals[3] = Vector3.up;

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 1;
        triangles[4] = 3;
        triangles[5] = 2;

        m_groundPlaneUVs[0] = new Vector2(0, 0);
        m_groundPlaneUVs[1] = new Vector2(0, 1);
        m_groundPlaneUVs[2] = new Vector2(1, 0);
        m_groundPlaneUVs[3] = new Vector2(1, 1);

        m_groundPlaneMesh = new Mesh();
        m_groundPlaneMesh.name = "GroundPlaneMesh";
        m_groundPlaneMesh.vertices = vertices;
        m_groundPlaneMesh.normals = normals;
        m_groundPlaneMesh.triangles = triangles;
        m_groundPlaneMesh.uv = m_groundPlaneUVs;

        // A new Material copies groundPlaneMaterial, so changes to this mesh's material leave the
        // shared asset untouched.
        AddChildMesh(m_groundPlaneMesh, new Material(groundPlaneMaterial));
    }

    void SetupSkyMesh()
    {
        int subdivs = 1;

        // Rows of two vertices with six indices per strip, so subdivs = 1 gives 4 vertices and 6
        // indices.
        int numVertices = ((subdivs * 1) + 1) * 2;
        int numIndicies = (subdivs * 1) * 6;

        Vector3[] vertices = new Vector3[numVertices];
        Vector2[] uv = new Vector2[numVertices];
        int[] triangles = new int[numIndicies];

        // centre the mesh and add the vertical offset if neccessary
        float baseHeight = 0;
        // Without vertical offset the quad spans y = 0 up to twice the half height plus
        // maxOffsetUp. With it, the base drops by the half height plus maxOffsetDown. For example,
        // a half height of 100, up 1000 and down 0 give y -100..1100.
        float finalHeight = m_farMeshHalfHeight * 2 + maxOffsetUp;

        if (allowVerticalOffset)
        {
            baseHeight = -(m_farMeshHalfHeight + maxOffsetDown);
            finalHeight += maxOffsetDown;

            // make sure there is no gap between ground and sky due to offsettting
            if (groundPlaneMaterial && baseHeight < groundPlaneOffset)
            {
                // Raising the base to the ground and shrinking the height by the same amount keeps
                // the top edge fixed. With a ground offset of 0 and a base of -100, the quad
                // becomes 0..1100.
                float diff = groundPlaneOffset - baseHeight;
                baseHeight = groundPlaneOffset;
                finalHeight -= diff;
            }
        }

        int vertIndex = 0;
        for (int vert = 0; vert <= subdivs; vert++)
		{
			// Row 0 has heightrat 1 and is the top, and the last row is the bottom. v follows the
			// same ratio.
			float heightrat = 1 - ((float)vert / subdivs);
            float height = baseHeight + finalHeight * heightrat;

            // left
            vertices[vertIndex] = new Vector3(-m_farMeshLeftWidth, height, planeDistance);

            // right
            vertices[vertIndex + 1] = new Vector3(m_farMeshRightWidth, height, planeDistance);

            // left uv
            uv[vertIndex] = new Vector2(0, heightrat);

            // right uv
            uv[vertIndex + 1] = new Vector2(1, heightrat);
        
            vertIndex += 2;
        }

        vertIndex = 0;
        int triIndex = 0;
        // Each strip joins the left and right vertices of one row to the row below with two
        // triangles.
        for (int tri = 0; tri < subdivs; tri++)
        {
            triangles[triIndex++] = vertIndex;
            triangles[triIndex++] = vertIndex + 1;
            triangles[triIndex++] = vertIndex + 2;

            triangles[triIndex++] = vertIndex + 1;
            triangles[triIndex++] = vertIndex + 3;
            triangles[triIndex++] = vertIndex + 2;

            vertIndex += 2;
        }

        m_skyPlaneMesh = new Mesh();
        m_skyPlaneMesh.name = "SkyPlaneMesh";
        m_skyPlaneMesh.vertices = vertices;
        m_skyPlaneMesh.uv = uv;
        m_skyPlaneMesh.triangles = triangles;
            
        AddChildMesh(m_skyPlaneMesh, new Material(skyPlaneMaterial));
    }

    void Start()
    {
        MainCamera mainCamera = MainCamera.Instance;
        if (!mainCamera)
        {
            enabled = false;
            return;
        }

        // These measurements must come before SetupGroundMesh and SetupSkyMesh, which build their
        // vertices from them.
        mainCamera.GetMaximumWorldWidth(surfaceDistance, out m_closeMeshLeftWidth, out m_closeMeshRightWidth);
        mainCamera.GetMaximumWorldWidth(planeDistance, out m_farMeshLeftWidth, out m_farMeshRightWidth);
        m_farMeshHalfHeight = mainCamera.GetMaximumWorldHeight(planeDistance);

        if (fogEnabled)
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = fogColour;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
        }
        else
        {
            RenderSettings.fog = false;
        }
         
        RenderSettings.ambientLight = ambientColour;

        // The ground and sky meshes are built here.
        SetupGroundMesh();
        if (skyPlaneMaterial)
            SetupSkyMesh();
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so camera moves made in Update are already applied
        // when the sky follows.
        TrackCamera();
        UpdateFog();
    }
}
