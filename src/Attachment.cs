/*
 * Something that rides along on a player or a follower, such as a passenger or a pack: a prefab
 * seated in an AttachmentSeat of the same category.
 */
using UnityEngine;

public class Attachment : MonoBehaviour
{
	public string category;
}
