/*
 * Shows the message passed to AutoJoinError on this object's required TextMesh.
 */
using UnityEngine;

/// <summary>
/// Simple script that lets the user know of the auto-join's failure reason (if any).
/// </summary>

[RequireComponent(typeof(TextMesh))]
public class TNAutoJoinError : MonoBehaviour
{
	void AutoJoinError (string message)
	{
		TextMesh text = GetComponent<TextMesh>();
		text.text = message;
	}
}
