/*
 * Holds prefab references set in the inspector: the normal player, the attachment used on
 * mounting, and a fallback NPC.
 */
using UnityEngine;

public class PlayerReference : MonoBehaviour
{
    [Tooltip("NPC to use if starting mount doesn't specify an NPC")]
    public GameObject npcPrefab;

    [Tooltip("The normal player prefab")]
    public Player playerPrefab;

    [Tooltip("The attachment when player mounts something")]
    public Attachment playerAttachment;
}
