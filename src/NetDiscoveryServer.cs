/*
 * Holds one server found by discovery; its Address identifies it, and LastSeenTime drives its
 * timeout.
 */
using UnityEngine;

public class NetDiscoveryServer
{
	public NetCommType CommType { get; set; }
	public string Address { get; set; }
	public string AvatarName { get; set; }
	public string ServerName { get; set; }
	public string GameCode { get; set; }
	public float LastSeenTime { get; set; }
}
