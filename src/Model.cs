/*
 * Holds a ModelMesh reference as a ScriptableObject asset.
 */
using UnityEngine;

public class Model : ScriptableObject
{
	public ModelMesh mesh;
}
