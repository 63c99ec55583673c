/*
 * Holds a follower's setup and lazily looks up and caches its harness node on the model.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
	public string followerCategory;

	public ModelRenderer model;

	public Transform HarnessNode
	{
		get
		{
			if (!m_harnessNode)
			{
				m_harnessNode = model.FindNode("harness", false);
			}
			return m_harnessNode;
		}
	}

	public Player leaderPrefab;

	public GameObject detachedPrefab;

	public Vector3 cameraOffset;

	public AttachmentSeat[] seats;

	private Transform m_harnessNode;

	public float followDistance = 2f;

	private void OnDisable()
	{
		// Clears the cache so the node is looked up again after re-enabling.
		m_harnessNode = null;
	}
}
