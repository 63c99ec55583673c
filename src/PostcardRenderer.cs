/*
 * Fits a screenshot onto a mesh by cropping its texture to the mesh's aspect ratio, then captures
 * a camera's view into a readable Texture2D. OnEnable creates a render texture from renderHeight
 * and renderAspectRatio and gives it to the camera, which stays disabled so it draws only when
 * asked. Render starts a coroutine that waits for the end of the frame, renders and copies the
 * pixels into Tex. OnDisable stops the coroutine and frees the render texture.
 */
using System.Collections;
using UnityEngine;

public class PostcardRenderer : MonoBehaviour {

    public bool IsTexValid
    {
        // Becomes true after the first finished render and stays true.
        get { return m_tex2D != null; }
    }

    public Texture2D Tex
    {
        get { return m_tex2D; }
    }

    public PrefabReference renderCameraPrefab;
    public MeshRenderer screenshotMeshRenderer;
    public float renderHeight = 800;
    public float renderAspectRatio = 1.6f;
    public float aspectCorrectionAmount = 0.5f;

    Camera m_camera;
    RenderTexture m_renderTex;
    Texture2D m_tex2D;

    Camera RenderCamera
    {
        get 
        {
            // Looked up once from renderCameraPrefab and cached.
            if( !m_camera )
                m_camera = renderCameraPrefab.Instance.GetComponent<Camera>();
            return m_camera;
        }
    }

    public void Setup( Texture2D screenshotTexture )
    {
        // Set the texture of the screenshot mesh.
        screenshotMeshRenderer.material.mainTexture = screenshotTexture;

        // Get the aspect ratios of the mesh and the screenshot
        float meshAspectRatio = screenshotMeshRenderer.transform.localScale.x / screenshotMeshRenderer.transform.localScale.y;
        float screenshotAspectRatio = (float)screenshotTexture.width / (float)screenshotTexture.height;

        // Determine how much to crop on the x and y according to the aspect ratios
        float cropX = Mathf.Max( 0f, screenshotAspectRatio - meshAspectRatio ) * aspectCorrectionAmount;
        // Example: a mesh scaled 2 by 1 (ratio 2.0) with a 1920x1080 screenshot (about 1.78) gives
        // cropX 0 and cropY about 0.22 × 0.5 = 0.11.
        float cropY = Mathf.Max( 0f, meshAspectRatio - screenshotAspectRatio ) * aspectCorrectionAmount;

        // Set the scale and offset
        screenshotMeshRenderer.material.mainTextureOffset = new Vector2( cropX / 2f, cropY / 2f );
        // Continuing that example: offset (0, 0.056) and scale (1, 0.889) trim about 5.6% of the
        // screenshot from the top and from the bottom.
        screenshotMeshRenderer.material.mainTextureScale = new Vector2( 1f - cropX, 1f - cropY );
    }

    public Coroutine Render()
    {
        return StartCoroutine( "RenderCoroutine" );
    }

    IEnumerator RenderCoroutine()
    {
        yield return new WaitForEndOfFrame();
     
        var currentRT = RenderTexture.active;
        // ReadPixels reads from RenderTexture.active, so the camera's target is made active here
        // and the previous target is put back at the end.
        RenderTexture.active = RenderCamera.targetTexture;

        RenderCamera.Render();

        // Each render makes a new RGB24 texture without mipmaps, sized from m_renderTex, and
        // replaces the one that Tex returned before.
        if( m_tex2D )
            Destroy( m_tex2D );
        m_tex2D = new Texture2D( m_renderTex.width, m_renderTex.height, TextureFormat.RGB24, false );
        m_tex2D.ReadPixels( new Rect( 0, 0, m_renderTex.width, m_renderTex.height ), 0, 0 );
        m_tex2D.Apply();

        RenderTexture.active = currentRT;
    }
    
    void Awake()
    {
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void OnEnable()
    {
        // With the defaults, 800 × 1.6 gives a 1280x800 texture with a 24-bit depth buffer.
        m_renderTex = new RenderTexture( (int)(renderHeight * renderAspectRatio), (int)renderHeight, 24 );
        RenderCamera.targetTexture = m_renderTex;
        RenderCamera.aspect = renderAspectRatio;

        // With the camera disabled, it draws only through the explicit Render call in
        // RenderCoroutine.
        RenderCamera.enabled = false;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        if( m_renderTex )
        {
            Destroy( m_renderTex );
            m_renderTex = null;
        }
        RenderCamera.targetTexture = null;
    }

}
