/*
 * Serves as the base for model decorations, each reporting its ModelDecorationCategory.
 */
using UnityEngine;

public abstract class ModelDecoration : MonoBehaviour
{
	public abstract ModelDecorationCategory Category { get; }
}
