/*
 * The platform start-up. GameManager creates it from its platformManagerPrefab once the common
 * managers exist; it creates this platform's own managers (store, notifications, replays, ...)
 * the same way, and once every manager has woken it lets the online manager run its queued tasks
 * (server status, then login).
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
	public static PlatformManager Instance = null;

	public GameObject[] platformManagerPrefabs = null;

	private void Awake()
	{
		Instance = this;

		foreach (GameObject go in platformManagerPrefabs)
		{
			if (GameObject.Find(go.name))
			{
				continue;
			}
			GameObject newManager = Instantiate(go) as GameObject;
			newManager.transform.parent = transform.parent;
			newManager.name = go.name;
		}
	}

	private void Start()
	{
		OnlineManager.Instance.Init();
	}
}
