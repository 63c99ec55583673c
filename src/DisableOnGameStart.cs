/*
 * Keeps the listed particles emitting while enabled. It stops them and the sounds when the game
 * load screen opens, and deactivates the object once a player spawns.
 */
using UnityEngine;

using System.Collections.Generic;

public class DisableOnGameStart : MonoBehaviour
{
	public List<ParticleSystem> particles;
	public List<SoundEffect> sounds;
	
	void OnGameLoadScreenOpened(GUIScreen screen)
	{
		particles.ForEach(p => p.enableEmission = false);
		sounds.ForEach(s => s.StopSound());
	}
	
	void OnPlayerSpawned(Player player)
	{
		// Invoke with zero delay defers deactivation, so OnDisable's unsubscription does not run
		// inside the PlayerSpawned callback.
		Invoke("Deactivate", 0f);
	}
	
	void Deactivate()
	{
		gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		particles.ForEach(p => p.enableEmission = true);
		
		GUIScreen.Get<GUIScreen_GameLoad>().Opened += OnGameLoadScreenOpened;
		Mission.PlayerSpawned += OnPlayerSpawned;
	}
	
	void OnDisable()
	{
		GUIScreen.Get<GUIScreen_GameLoad>().Opened -= OnGameLoadScreenOpened;
		Mission.PlayerSpawned -= OnPlayerSpawned;
	}
}
