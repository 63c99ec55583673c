/*
 * Starts one randomly chosen sting each time this component is enabled while the mission is
 * running or stopped, and stops that same sting when it is disabled.
 */
using UnityEngine;

public class StingPlayer : MonoBehaviour
{
    public Sound[] stings;

    private Sound m_currentSting = null;

    void OnEnable()
    {
        // Cleared first so that OnDisable never stops a sting left over from an earlier enable
        // when this enable plays nothing.
        m_currentSting = null;

        if (stings.Length == 0)
        {
            return;
        }

        if (Mission.Instance.IsRunningOrStopped)
        {
            m_currentSting = stings[Random.Range(0, stings.Length)];
            SoundManager.Instance.PlaySting(m_currentSting, true);
        }
    }

    void OnDisable()
    {
        if (Mission.Instance.IsRunningOrStopped &&
            m_currentSting)
        {
            SoundManager.Instance.StopSting(m_currentSting);
        }
    }
}
