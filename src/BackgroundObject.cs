/*
 * Per-prefab settings read by BackgroundSpawnManager. Each frame it also keeps a snapToScreenEdge
 * object from sitting above the camera's lower screen edge.
 */
using UnityEngine;
using System.Collections.Generic;


public class BackgroundObject : MonoBehaviour
{
	public BackgroundLayer layer;
	public FloatRange separation;
    public List<string> terrainChunkBlackList = new List<string>();
    public float boundsTrimX;
	public bool matchTerrainHeight;
	public bool snapToScreenEdge;
    public bool randomiseRotation;
    public int  occurances = 1; // If 2, each background prefab gets spawned twice every time the look runs through
    
    [SerializeField]
    [HideInInspector]
    private Bounds m_localBounds;
    //----------------
    public Bounds LocalBounds
    {
        get { return m_localBounds; }
        set { m_localBounds = value; }
    }

    //-------------
    private void LateUpdate()
    {
        if(snapToScreenEdge)
        {
            // Viewport y is 0 for the bottom edge, or 1 when the camera is flipped, since that
            // edge is then drawn at the bottom. The depth is the object's z plus its bounds' far
            // z.
            Vector3 pos = MainCamera.Instance.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, MainCamera.Instance.FlipVertical ? 1 : 0, transform.position.z + m_localBounds.max.z));
            float deltaY = (transform.position.y + m_localBounds.min.y) - pos.y;
            // The object only ever moves down. If its bounds' bottom is at 3 and the edge at 1, it
            // drops by 2; if the bottom is already below the edge, nothing changes.
            if(deltaY > 0)
            {
                Vector3 newPos = transform.position;
                newPos.y -= deltaY;
                transform.position = newPos;
            }
        }
    }
}
