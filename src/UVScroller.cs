/*
 * Scrolls one material's main texture offset by speed per second, in real or scaled time, and can
 * wrap each axis into 0..1.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour
{
    public int materialIndex;
    private Material m_material;

    public Vector2 speed = new Vector2(1, 0);
	public bool useRealTime = true;
	public bool wrap = true;
	
	void OnEnable()
	{
        Renderer renderer = GetComponent<Renderer>();
        if (renderer)
        {
            // An index past the end falls back to the renderer's main material.
            m_material = materialIndex < renderer.materials.Length ? renderer.materials[materialIndex] : renderer.material;
        }
	}
	
	void Update()
	{
		float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;

		Vector2 step = speed * deltaTime;
        Vector3 texOffset = m_material.mainTextureOffset + step;
		
		if (wrap)
		{
			// Wrapping adds or subtracts whole units, so 1.3 becomes 0.3 and -0.2 becomes 0.8;
			// exactly 1.0 is kept.
			while (texOffset.x > 1.0f)
				texOffset.x--;
			while (texOffset.x < 0.0f)
				texOffset.x++;
			
			while (texOffset.y > 1.0f)
				texOffset.y--;
			while (texOffset.y < 0.0f)
				texOffset.y++;
		}

        m_material.mainTextureOffset = texOffset;

	}
}
