/*
 * Wi-Fi helpers for the LAN game. On the phone these reach the device's Wi-Fi service; this build runs
 * on a computer, so this is a plain stand-in for that part: the "SSID" is the name of the network
 * interface the game is hosted and searched on, and the multicast lock (which a phone needs before it
 * receives broadcasts) is not needed here.
 */
using System.Net;
using System.Net.NetworkInformation;

public static class WiFiUtils
{
	/// <summary>
	/// Name of the network this device is on, or string.Empty when it is on none.
	/// </summary>
	public static string GetSSID()
	{
		IPAddress address = NetUtilsTNet.DefaultLocalAddress;
		if (address == null || IPAddress.IsLoopback(address)) {
			return string.Empty;
		}

		foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
			foreach (UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses) {
				if (ua.Address.Equals(address)) {
					return nic.Name;
				}
			}
		}
		return string.Empty;
	}

	public static void AcquireMulticastLock()
	{
		// a computer receives broadcasts without a lock
	}

	public static void ReleaseMulticastLock()
	{
		// a computer receives broadcasts without a lock
	}
}
