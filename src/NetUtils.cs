/*
 * Helpers shared by the net transports: routing a raw message frame ([byte id][argument array], see
 * BinaryExtensions) to a target's handlers, and a queue that keeps received frames until Update
 * delivers them.
 */
using System;
using System.Collections.Generic;
using System.IO;

public static class NetUtils
{
	/// <summary>
	/// Reads the message id and its arguments from the frame and hands them to the router.
	/// </summary>
	public static void RouteRawPacket(object target, NetMsgRouter router, byte[] data)
	{
		using (MemoryStream s = new MemoryStream(data))
		using (BinaryReader reader = new BinaryReader(s)) {
			NetMessageType messageType = (NetMessageType)reader.ReadByte();
			object[] args = reader.ReadArray();
			router.Route(target, messageType, args);
		}
	}

	/// <summary>
	/// Received frames, in arrival order.
	/// </summary>
	public class PacketQueue
	{
		private List<byte[]> m_packets = new List<byte[]>();

		/// <summary>
		/// Queues a copy of what is left to read.
		/// </summary>
		public void Add(BinaryReader reader)
		{
			Stream s = reader.BaseStream;
			m_packets.Add(reader.ReadBytes((int)(s.Length - s.Position)));
		}

		public void Clear()
		{
			m_packets.Clear();
		}

		/// <summary>
		/// Delivers the frames in order; a Clear from inside the action (a disconnect) drops the rest.
		/// </summary>
		public void ForEach(Action<byte[]> action)
		{
			for (int i = 0; i < m_packets.Count; i++) {
				action(m_packets[i]);
			}
		}
	}
}
