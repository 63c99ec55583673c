/*
 * Base class for discovery back ends: Init starts discovery, Shutdown stops it, and servers found
 * or lost are reported through ServerAdded and ServerRemoved.
 */
using System;
using UnityEngine;

public abstract class NetDiscoveryImpl : MonoBehaviour
{
	public Action<NetDiscoveryServer>	ServerAdded;
	public Action<NetDiscoveryServer>	ServerRemoved;

	public virtual bool IsShutdownComplete	{ get { return true; } }

	public abstract bool Init();
	public abstract void Shutdown();
}
