/*
 * Keeps decorative sky objects moving around the sky box. Each frame, every prefab's countdown
 * ticks down. When a countdown runs out, one instance is taken from the pool at the sky box's left
 * or right edge, at a random height and depth. Instances are tracked per prefab in a SpawnInfo
 * record. Those that drift beyond the edges by more than cullDistance plus their radius are
 * returned to the pool. OnEnable builds the records and OnDisable returns every live instance and
 * clears them, so the two calls must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkyObjectSpawner : MonoBehaviour
{
	public List<SkyObject> prefabs;
	public float cullDistance = 100f;

	private List<SpawnInfo> m_spawnInfoList = new List<SpawnInfo>();

	void Spawn(SpawnInfo spawnInfo, float leftPosX, float rightPosX, float bottomPosY, float topPosY)
	{
		//Decide if spawning on left or right
		bool spawnRight = false;
		// With Both, Random.Range(0, 2) gives 0 or 1 with equal odds, because the int overload
		// excludes its maximum.
		switch (spawnInfo.prefab.spawnEdge)
		{
		case SkyObject.SpawnEdge.Left: break;
		case SkyObject.SpawnEdge.Right: spawnRight = true; break;
		case SkyObject.SpawnEdge.Both: spawnRight = (Random.Range(0, 2) == 1); break;
		}

		//Set the position
		float posX = spawnRight ? rightPosX : leftPosX;
		// Mathf.Lerp clamps its ratio to 0..1, so the height stays inside the sky box; a ratio of
		// 0.25 with bottom -10 and top 10 gives -5.
		float posY = Mathf.Lerp(bottomPosY, topPosY, spawnInfo.prefab.verticalRatio.GetRandomValue());
		float posZ = spawnInfo.prefab.depth.GetRandomValue();

		//Set the rotation
		Quaternion rot = spawnRight ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;

		//Spawn a new instance
		SkyObject newInstance = Pool.Spawn(spawnInfo.prefab, new Vector3(posX, posY, posZ), rot);
		// The instance is recorded so that culling and OnDisable can later return it to the pool.
		spawnInfo.instances.Add(newInstance);

		//Reset the spawn delay
		spawnInfo.spawnDelay = spawnInfo.prefab.spawnDelay.GetRandomValue();
	}

	void UpdateCulling(SpawnInfo spawnInfo, float cullLeftPosX, float cullRightPosX)
	{
		int i = 0;
		// The index only advances when nothing was removed, because RemoveAt shifts the next
		// instance into slot i.
		while (i < spawnInfo.instances.Count)
		{
			//Get the instance X coords
			SkyObject instance = spawnInfo.instances[i];
			float posX = instance.transform.position.x;

			//Check if the instance can be culled
			if (
				posX + spawnInfo.prefab.radius < cullLeftPosX ||
				posX - spawnInfo.prefab.radius > cullRightPosX)
			{
				Pool.Despawn(instance);
				spawnInfo.instances.RemoveAt(i);
			}
			else
			{
				i += 1;
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	// MonoBehaviour functions
	//--------------------------------------------------------------------------------------------------------------------
	void OnEnable()
	{
		foreach (var prefab in prefabs)
		{
			//Create the spawn info objects
			m_spawnInfoList.Add(new SpawnInfo
			{
				prefab = prefab,
				instances = new List<SkyObject>(),
				spawnDelay = prefab.spawnDelay.GetRandomValue()
			});
		}
	}

	void OnDisable()
	{
		//Despawn everything
		foreach (var spawnInfo in m_spawnInfoList)
			foreach (var instance in spawnInfo.instances)
				Pool.Despawn(instance);

		//Clear out the list
		m_spawnInfoList.Clear();
	}

	void Update()
	{
		var skyBox = Singleton<SkyBox>.Instance;

		//Get the dimensions of the sky box
		Vector2 origin = skyBox.transform.position;

		// Example: origin x 0 with FarLeftWidth 50 spawns at -50, and with cullDistance 100 an
		// instance of radius 5 is culled once its x drops below -155.
		float leftPosX = origin.x - skyBox.FarLeftWidth;
		float rightPosX = origin.x + skyBox.FarRightWidth;

		float bottomPosY = origin.y - skyBox.FarHalfHeight;
		float topPosY = origin.y + skyBox.FarHalfHeight;

		foreach (var spawnInfo in m_spawnInfoList)
		{
			//Update spawn delay, and spawn a new item when its time has come
			spawnInfo.spawnDelay -= Time.deltaTime;
			// At most one instance per prefab spawns per frame, since Spawn resets the delay to a
			// fresh random value.
			if (spawnInfo.spawnDelay <= 0f)
				Spawn(spawnInfo, leftPosX, rightPosX, bottomPosY, topPosY);

			//Check culling
			UpdateCulling(spawnInfo, leftPosX - cullDistance, rightPosX + cullDistance);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	// SPAWN INFO CLASS
	//--------------------------------------------------------------------------------------------------------------------
	class SpawnInfo
	{
		public SkyObject prefab;
		public float spawnDelay;
		public List<SkyObject> instances = new List<SkyObject>();
	}
}
