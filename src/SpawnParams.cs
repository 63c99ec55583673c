/*
 * A spawn recipe: which prefab to place, its category (the key the Modifier_SpawnParams* modifiers
 * use), how far into the run it may first appear, how far apart copies go, how many may be
 * active at once and how it sits on the ground.
 */
using UnityEngine;

public class SpawnParams : ScriptableObject
{
	public string category;
	public GameObject prefab;
	public float requiredDistance;
	public FloatRange separation = new FloatRange(100f, 200f);
	public int maxActiveSpawns = 1;
	public float heightAboveGround;
	public bool alignToGround = true;
}
