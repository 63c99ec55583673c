/*
 * Each time a trick shot is taken, ignites the player to the configured level (unless it is None)
 * and then awards the fixed points with a combo step of 1 that also increments the combo.
 */
using UnityEngine;

public class Stunt_TrickShot : Stunt
{
	// for now, let's just stash these in the stunt class
	public string description = "Trick shot!";
	public int points = 1000;
	
	// ignition level
	public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Blue;
	
    protected void OnTrickShotTaken()
	{
		if (ignitionLevel != FlamePowerup.Level.None)
		{
			Player.Instance.Ignite(ignitionLevel);
		}
		
		Manager.AddScore(points, description, 1, true);
	}
	
	protected override void OnEnable()
	{
        TrickShotManager.TrickShotTaken += OnTrickShotTaken;
	}

    protected override void OnDisable()
	{
        TrickShotManager.TrickShotTaken -= OnTrickShotTaken;
	}
}
