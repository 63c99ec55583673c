/*
 * Enumerators that a coroutine can yield to wait, either for a set number of frames or for real
 * seconds that ignore Time.timeScale.
 */
using System.Collections;
using UnityEngine;

public class WaitForFrames : IEnumerator
{
    private int m_frameCount;
    private int m_currentFrame;

    public WaitForFrames(int frameCount)
    {
        m_frameCount = frameCount;
        m_currentFrame = 0;
    }

    public object Current
    {
        get
        {
            return m_currentFrame;
        }
    }

    public bool MoveNext()
    {
        // The post-increment makes this true frameCount times, so 3 gives true, true, true, then
        // false.
        return m_currentFrame++ < m_frameCount;
    }

    public void Reset()
    {
        m_currentFrame = 0;
    }
}

public class WaitForRealtimeSeconds : IEnumerator
{
    private float m_startTime;
    private float m_duration;

    public WaitForRealtimeSeconds(float duration)
    {
        // The clock starts at construction, not at the first yield, and Reset restarts it.
        m_startTime = Time.realtimeSinceStartup;
        m_duration = duration;
    }

    public object Current
    {
        get
        {
            return Time.realtimeSinceStartup - m_startTime;
        }
    }

    public bool MoveNext()
    {
        return Time.realtimeSinceStartup - m_startTime < m_duration;
    }

    public void Reset()
    {
        m_startTime = Time.realtimeSinceStartup;
    }
}
