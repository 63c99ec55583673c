using UnityEngine;

/// <summary>
/// Pools maxFishCount fish once and shows a random subset each time the school is enabled.
/// </summary>
public class FishSchool : MonoBehaviour
{
    // Holds the fish transform and its velocity.
    class FishInfo
    {
        public Transform transform;
        public Vector3 velocity;
    }
    
    public Transform prefab;
    public int minFishCount = 5;
    public int maxFishCount = 20;

    // Dimensions that fish can move within.
    public Vector3 bounds = new Vector3(5f, 5f, 3f);

    // How fast fish move horizontally.
    public float moveSpeed = 5f;

    // Keep a pool of fish to pull from.
    FishInfo[] m_fishInfoList;
    int m_currentFishCount;

    public void Awake()
    {
        // Instantiate the fish, but keep them disabled.
        m_fishInfoList = new FishInfo[maxFishCount];
        for (int i = 0; i < maxFishCount; ++i)
        {
            m_fishInfoList[i] = new FishInfo
            {
                transform = TransformUtils.Instantiate(prefab, transform, true, false)
            };
        }
    }

    public void OnEnable()
    {
        // Fishes will get re-randomised when it's re-enabled.
        if (m_fishInfoList != null)
        {
            // Random.Range with ints excludes the upper bound, so one is added to allow up to
            // maxFishCount fish to show.
            m_currentFishCount = Random.Range(minFishCount, maxFishCount + 1);
            for (int i = 0; i < m_currentFishCount; ++i)
            {
                var info = m_fishInfoList[i];
                // Depth runs from 0 to bounds.z only, while x and y are centred on the school.
                info.transform.localPosition = new Vector3(Random.Range(-bounds.x, bounds.x), Random.Range(-bounds.y, bounds.y), Random.Range(0f, bounds.z));
                float dir = Random.value > 0.5f ? 1f : -1f;
                info.velocity.x = moveSpeed * dir;
                // A negative x scale mirrors the fish so it faces the way it swims.
                info.transform.localScale = new Vector3(dir, 1f, 1f);
                info.transform.gameObject.SetActive(true);
            }

            // Fish beyond the current count are hidden so a smaller re-roll leaves none over from
            // before.
            for (int i = m_currentFishCount; i < maxFishCount; ++i)
            {
                m_fishInfoList[i].transform.gameObject.SetActive(false);
            }
        }
    }

    // Move the fish.
    public void Update()
    {
        for (int i = 0; i < m_currentFishCount; ++i)
        {
            var info = m_fishInfoList[i];
            var pos = info.transform.localPosition;
            pos.x += info.velocity.x * Time.deltaTime;
            info.transform.localPosition = pos;
            // The position is already written past the edge; the fish turns only if still heading
            // outward, so it cannot flip back and forth while outside.
            if (pos.x > bounds.x)
            {
                if (info.velocity.x > 0f)
                {
                    info.velocity.x = -moveSpeed;
                    info.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
            else if (pos.x < -bounds.x)
            {
                if (info.velocity.x < 0f)
                {
                    info.velocity.x = moveSpeed;
                    info.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
        }
    }
}
