using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pod that begins every run, until we leave the level.
/// </summary>
public class StartingMount : MonoBehaviour
{
	//======================================================================
	// Init
	//======================================================================
	
	private void UpdatePosition()
	{
	}
	
	/// <summary>
	/// Spins in from a 90 degree turn about its up axis over half a second.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		UpdatePosition();

		Go.from(transform, 0.5f, new GoTweenConfig()
		        .setEaseType(GoEaseType.QuintOut)
		        .rotation(Quaternion.AngleAxis(90, transform.up).eulerAngles, true));
	}
	
	private void Update()
	{
		UpdatePosition();
	}
	
	//======================================================================
	// Variables
	//======================================================================

	public static StartingMount Instance;

	[Header("Default Player")]
	public Model model;
	public GameObject npc;					// Prefab for the mount's NPC.
	public Vector2 npcOffset = new Vector2(-10, 0);
	public bool useDefaultPlayerNPC = false;
	public string displayName = "Penguin";
	public float npcSpawnDelay = 0;
	
	[Header("NextPlayer")]
	public Player playerPrefab;				// Player prefab to spawn at the end.
	/// <summary>
	/// Seconds before the player prefab is spawned.
	/// </summary>
	public float playerSpawnDelay = 2.8f;	// Delay at which the player will spawn.
	public Attachment[] playerAttachments;
	/// <summary>
	/// Spawn params listed here are excluded while the title is shown.
	/// </summary>
	public List<SpawnParams> excludeTitleSpawnParams;
}
