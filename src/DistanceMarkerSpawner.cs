using UnityEngine;

/// <summary>
/// Places a distance sign each time the camera passes the last sign, at spacings set by a list of
/// brackets that grow with distance.
/// </summary>
public class DistanceMarkerSpawner : Singleton<DistanceMarkerSpawner>
{
    int m_lastPosX;

    public Bracket[] brackets;

    // Instead of the sign spawning as a child of the parent, 
    // it can match the rotation of the slope.
    public bool matchSlopeRotation = false;

    SpawnParams m_spawnParams;
    int m_nextPosX;
    int m_bracketIndex;

    void OnLocationLoaded()
    {
        m_lastPosX = 0;
        m_bracketIndex = 0;
        // The first sign sits one interval of the first bracket in; brackets must hold at least
        // one entry.
        m_nextPosX = brackets[0].interval;
        m_spawnParams = Location.Instance.spawnSettings.distanceMarkerSpawnParams;
    }

    void OnLocationUnloaded()
    {
        m_spawnParams = null;
    }

    void OnLocationOriginChanged(Vector3 offset)
    {
        // Shifting the last and next positions with the origin keeps the camera comparison and
        // spawn position in the same frame after a rebase.
        m_lastPosX += (int)offset.x;
        m_nextPosX += (int)offset.x;
    }

    protected override void Awake()
    {
        base.Awake();
        Location.Loaded += OnLocationLoaded;
        Location.OriginChanged += OnLocationOriginChanged;
    }

    void FixedUpdate()
    {
        if(!Location.Instance)
        {
            return;
        }

        var player = Player.Instance;
        if(!player)
        {
            return;
        }

        // Spawn markers if in a level.
        if (!Mission.Instance || !Mission.Instance.ShowDistanceSigns)
        {
            return;
        }

        // Spawn markers in view.
        if (MainCamera.Instance.transform.position.x >= m_lastPosX)
        {
            SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(m_spawnParams, SpawnManager.SpawnFlags.None, m_nextPosX, null);
            m_lastPosX = m_nextPosX;
            m_nextPosX += brackets[m_bracketIndex].interval;
            // The last bracket is never left, so its interval repeats forever. With intervals 1000
            // then 2500 and a first maxDistance of 5000, signs fall at 1000, 2000, 3000, 4000,
            // 5000, 7500, 10000.
            if (m_nextPosX - Location.Instance.AccumulatedOriginOffset.x >= brackets[m_bracketIndex].maxDistance && m_bracketIndex < brackets.Length - 1)
            {
                m_bracketIndex++;
            }
        }
    }

    [System.Serializable]
    public class Bracket
    {
        public int maxDistance;
        public int interval = 1000;
    }
}
