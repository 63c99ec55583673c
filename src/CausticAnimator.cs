 /*
  * Cycles a sequence of caustic textures as a global shader texture at m_fps frames per second,
  * and publishes the object's world up direction as a global vector, also in edit mode.
  */
 using UnityEngine;

[ExecuteInEditMode]
public class CausticAnimator : MonoBehaviour
{
    [SerializeField] private Texture2D[] m_sequence;
    [SerializeField] private float m_fps;
    
    private float m_cumulativeDelta = 0;
    private int m_frameCounter = 0;
    private float m_oofps;
    
	void Start ()
    {
        m_oofps = 1.0f / m_fps;
        Shader.SetGlobalTexture("_Caustic", m_sequence[m_frameCounter]);
    }
	
	void Update ()
    {
        Vector3 upInWorldSpace = this.transform.TransformDirection(Vector3.up);
        Shader.SetGlobalVector("_WorldCausticDir", new Vector4(upInWorldSpace.x, upInWorldSpace.y, upInWorldSpace.z));

        if (m_cumulativeDelta > m_oofps)
        {
            // Skips frames after a long delta: at 20 fps (0.05 s per frame), an accumulated 0.12 s
            // advances two frames and keeps 0.02 s.
            int increment = (int)(m_cumulativeDelta / m_oofps);
            m_frameCounter += increment;
            m_frameCounter = m_frameCounter % m_sequence.Length;
            m_cumulativeDelta -= increment * m_oofps;

            Shader.SetGlobalTexture("_Caustic", m_sequence[m_frameCounter]);
        }
        
        m_cumulativeDelta += Time.deltaTime;
    }
}
