/*
 * Moves a material's texture offset by step every interval seconds, like flipbook frames, and
 * restores the offset recorded at Start when the object is disabled.
 */
using UnityEngine;

public class UVStepper : MonoBehaviour
{
    public int materialIndex;
    public MeshRenderer overrideMeshRenderer;
    private Material m_material;
	private float m_timer = 0f;
    private Vector3 m_originalTexOffset;

	public Vector2 step = new Vector2(0.5f, 0);
	public float interval = 0.5f;
	public bool useRealTime = true;
	public bool wrap = true;
	
	void OnEnable()
	{
		m_timer = 0;
	}

    void OnDisable()
    {
        if(m_material)
        {
            m_material.mainTextureOffset = m_originalTexOffset;
        }
    }

	void InitMaterial()
	{
        // When overrideMeshRenderer is set, it is used instead of this object's renderer.
        Renderer renderer = overrideMeshRenderer ? overrideMeshRenderer : GetComponent<Renderer>();
        if (renderer)
        {
			m_material = materialIndex < renderer.materials.Length ? renderer.materials[materialIndex] : renderer.material;
			m_originalTexOffset = m_material.mainTextureOffset;
        }
	}

	void Start()
	{
		InitMaterial();
	}

	void Update()
	{
		float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		m_timer += deltaTime;
		
		if (m_timer > interval)
		{
			// Subtracting the interval rather than zeroing the timer keeps the leftover time,
			// though at most one step happens per frame.
			m_timer -= interval;
			
			Vector3 texOffset = m_material.mainTextureOffset + step;

			if (wrap)
			{
				// These loops jump to the opposite edge instead of wrapping: with a step of 0.5
				// from 0, x goes to 0.5, then 1.0, then 1.5 becomes 0.
				while (texOffset.x > 1.0f)
					texOffset.x = 0.0f;
				while (texOffset.x < 0.0f)
					texOffset.x = 1.0f;
				
				while (texOffset.y > 1.0f)
					texOffset.y = 0.0f;
				while (texOffset.y < 0.0f)
					texOffset.y = 1.0f;
			}

			m_material.mainTextureOffset = texOffset;
		}
	}
}
