/*
 * Stand-in for TNet's UdpProtocol: a UDP socket bound to a port on this machine that takes in
 * datagrams without blocking and sends broadcasts. The game listens with it for LAN game
 * announcements; the host's server sends them. Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace TNet
{
	public class UdpProtocol
	{
		/// <summary>
		/// Local address whose network broadcasts are sent to (IPAddress.Any: every network).
		/// </summary>

		static public IPAddress defaultNetworkInterface = IPAddress.Any;

		Socket mSocket;
		byte[] mTemp = new byte[8192];

		public bool isActive { get { return mSocket != null; } }

		/// <summary>
		/// Port the socket is bound to (0 if not started).
		/// </summary>

		public int listeningPort { get { return mSocket != null ? ((IPEndPoint)mSocket.LocalEndPoint).Port : 0; } }

		/// <summary>
		/// Bind to the port on every local address (0: any free port). Several processes may listen on
		/// the same port, so each gets the broadcasts.
		/// </summary>

		public bool Start (int port)
		{
			Stop();
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				socket.EnableBroadcast = true;
				socket.Blocking = false;
				socket.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException)
			{
				socket.Close();
				return false;
			}
			mSocket = socket;
			return true;
		}

		public void Stop ()
		{
			if (mSocket != null)
			{
				mSocket.Close();
				mSocket = null;
			}
		}

		/// <summary>
		/// Take the next waiting datagram, if any, without blocking.
		/// </summary>

		public bool ReceivePacket (out Buffer buffer, out IPEndPoint source)
		{
			buffer = null;
			source = null;
			if (mSocket == null) return false;

			while (mSocket.Available > 0)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int count;
				try
				{
					count = mSocket.ReceiveFrom(mTemp, ref from);
				}
				catch (SocketException)
				{
					// e.g. an ICMP "port unreachable" for an earlier send; try the next datagram
					continue;
				}
				buffer = Buffer.Create();
				buffer.Set(mTemp, 0, count);
				source = (IPEndPoint)from;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Send the buffer to the port on every machine of the default interface's network.
		/// </summary>

		public bool Broadcast (Buffer buffer, int port)
		{
			if (mSocket == null) return false;
			try
			{
				byte[] data = buffer.ToArray();
				mSocket.SendTo(data, new IPEndPoint(GetBroadcastAddress(defaultNetworkInterface), port));
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>
		/// The directed broadcast address of the interface that holds the given address
		/// (255.255.255.255 for Any or an address no interface holds).
		/// </summary>

		static IPAddress GetBroadcastAddress (IPAddress local)
		{
			if (local != null && !local.Equals(IPAddress.Any))
			{
				foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				{
					foreach (var ua in nic.GetIPProperties().UnicastAddresses)
					{
						if (!ua.Address.Equals(local) || ua.IPv4Mask == null) continue;
						byte[] ip = local.GetAddressBytes();
						byte[] mask = ua.IPv4Mask.GetAddressBytes();
						for (int i = 0; i < ip.Length; ++i) ip[i] = (byte)(ip[i] | ~mask[i]);
						return new IPAddress(ip);
					}
				}
			}
			return IPAddress.Broadcast;
		}
	}
}
