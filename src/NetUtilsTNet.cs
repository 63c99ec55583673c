/*
 * Address helpers for the TNet (Wi-Fi) transport: this device's IPv4 addresses, the game code shown
 * to players (the host's address within its local network, as a number) and the way back from a
 * typed game code to the host's address, and the message id put on the wire for a message type.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

public static class NetUtilsTNet
{
	public class AddressInfo
	{
		public IPAddress address;
		public IPAddress mask;
	}

	/// <summary>
	/// The address games are hosted and searched on: the first of LocalAddresses, or null when
	/// the device has none.
	/// </summary>
	public static IPAddress DefaultLocalAddress
	{
		get
		{
			List<AddressInfo> addresses = LocalAddresses;
			return (addresses.Count > 0) ? addresses[0].address : null;
		}
	}

	/// <summary>
	/// The IPv4 addresses of the network interfaces that are up, with their subnet masks; the
	/// loopback ones only when there are no others.
	/// </summary>
	public static List<AddressInfo> LocalAddresses
	{
		get
		{
			List<AddressInfo> addresses = new List<AddressInfo>();
			List<AddressInfo> loopback = new List<AddressInfo>();
			try {
				foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
					if (nic.OperationalStatus != OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) {
						continue;
					}
					foreach (UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses) {
						if (ua.Address.AddressFamily != AddressFamily.InterNetwork) {
							continue;
						}
						AddressInfo info = new AddressInfo();
						info.address = ua.Address;
						info.mask = ua.IPv4Mask;
						(IPAddress.IsLoopback(ua.Address) ? loopback : addresses).Add(info);
					}
				}
			} catch (NetworkInformationException) {
			}
			return (addresses.Count > 0) ? addresses : loopback;
		}
	}

	/// <summary>
	/// The host part of the address within the local network that holds it (e.g. 2 for
	/// 192.168.1.2/24), or string.Empty for no IPv4 address.
	/// </summary>
	public static string GenerateGameCode(IPAddress address)
	{
		if (address == null || address.AddressFamily != AddressFamily.InterNetwork) {
			return string.Empty;
		}

		uint ip = ToUInt(address);
		uint mask = GetMask(address);
		return (ip & ~mask).ToString();
	}

	/// <summary>
	/// The address of the host whose game code this is, in this device's local network; null when
	/// the code is not a number that fits it.
	/// </summary>
	public static IPAddress LookupGameCode(string gameCode)
	{
		uint code;
		IPAddress local = DefaultLocalAddress;
		if (local == null || !uint.TryParse(gameCode, out code)) {
			return null;
		}

		// the host part may be neither all zeros (the network) nor all ones (its broadcast)
		uint mask = GetMask(local);
		if (code == 0 || code >= ~mask) {
			return null;
		}
		return FromUInt((ToUInt(local) & mask) | code);
	}

	/// <summary>
	/// The id written first in a message frame. Frames from the local client and from TNet go
	/// through the same NetUtils.RouteRawPacket, so this is the message type itself.
	/// </summary>
	public static byte GetRFCIdForMessageType(NetMessageType messageType)
	{
		return (byte)messageType;
	}

	// The mask of the local network that holds the address; else that of the default address.
	private static uint GetMask(IPAddress address)
	{
		uint ip = ToUInt(address);
		List<AddressInfo> addresses = LocalAddresses;
		foreach (AddressInfo info in addresses) {
			if (info.mask == null) {
				continue;
			}
			uint mask = ToUInt(info.mask);
			if ((ToUInt(info.address) & mask) == (ip & mask)) {
				return mask;
			}
		}
		if (IPAddress.IsLoopback(address)) {
			return 0xFF000000u;
		}
		return (addresses.Count > 0 && addresses[0].mask != null) ? ToUInt(addresses[0].mask) : 0xFFFFFF00u;
	}

	private static uint ToUInt(IPAddress address)
	{
		byte[] b = address.GetAddressBytes();
		return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
	}

	private static IPAddress FromUInt(uint ip)
	{
		return new IPAddress(new byte[] { (byte)(ip >> 24), (byte)(ip >> 16), (byte)(ip >> 8), (byte)ip });
	}
}
