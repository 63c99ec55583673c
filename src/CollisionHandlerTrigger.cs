/*
 * Sits on a trigger collider and names the CollisionHandler that actors entering and leaving the
 * trigger report to.
 */
using UnityEngine;

public class CollisionHandlerTrigger : MonoBehaviour
{
	public CollisionHandler handler;
}
