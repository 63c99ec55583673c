/*
 * Drives an Animation component on the same object to play camera transition clips, and reports
 * progress through the clip's normalized time.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraTransitionHelper : MonoBehaviour
{
    public bool previewEnabled = false;
    public Vector3 offset = new Vector3(0, 0, -50);
    public Vector2 centre = new Vector2(0.5f, 0.5f);
    public Vector3 rotation = new Vector3(0, 0, 0);
    public float fovScale = 1f;

    public Vector3 previewOffset = new Vector3(0.0f, 1.0f, 0.0f);

    private Animation m_animation;

    public bool IsPlaying
    {
        // Stays true while the clip plays and has not passed its end. The component's clip must be
        // set, because its name is used to look up the animation state.
        get { return (GetComponent<Animation>().isPlaying && 
                      GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime <= 1.0f); }
    }

    public float AnimationRatio
    {
        // When nothing is playing this reports 1, so callers treat the transition as finished.
        get { return GetComponent<Animation>().isPlaying ?
                GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime :
                1.0f;
        }
    }

    /// <summary>
    /// Stopping first restarts the clip from its beginning. Sample applies the first frame
    /// immediately, so the pose is valid in this same frame rather than the next.
    /// </summary>
    public void Play(AnimationClip clip, float speed)
    {
        m_animation.Stop();
        m_animation.clip = clip;
        m_animation[clip.name].speed = speed;
        m_animation.Play();
        m_animation.Sample();
    }

    public void Stop()
    {
        m_animation.Stop();
    }

    void Awake()
    {
        m_animation = GetComponent<Animation>();
    }
}
