/*
 * Stand-in for TNet's GameClient: the client side of one connection to a TNet.GameServer. It
 * connects over TCP, identifies itself by player name, joins a channel, sends packets and hands the
 * packets it receives to the handler registered for their id in packetHandlers (the game registers
 * its raw response handler under 251). Polled from the main thread by TNManager.
 * Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace TNet
{
	public class GameClient
	{
		public delegate void OnPacket (Packet response, BinaryReader reader, IPEndPoint source);
		public delegate void OnResult (bool success, string message);

		/// <summary>
		/// Handlers for packets the client doesn't handle itself, by packet id.
		/// </summary>

		public Dictionary<byte, OnPacket> packetHandlers = new Dictionary<byte, OnPacket>();

		public OnResult onConnect;
		public Action onDisconnect;
		public OnResult onJoinChannel;
		public Action onLeaveChannel;
		public Action<string> onError;

		public string playerName = "Guest";

		TcpProtocol mTcp = new TcpProtocol();
		bool mIsJoining = false;
		int mChannelID = 0;

		public bool isConnected { get { return mTcp.isConnected; } }
		public bool isTryingToConnect { get { return mTcp.isTryingToConnect; } }
		public bool isJoiningChannel { get { return mIsJoining; } }
		public bool isInChannel { get { return mChannelID != 0; } }
		public int playerID { get { return mTcp.id; } }

		public bool noDelay
		{
			get { return mTcp.noDelay; }
			set { mTcp.noDelay = value; }
		}

		/// <summary>
		/// Start connecting to the server. TNet's internal address is for a server on the same LAN:
		/// it is tried when given, else the external one.
		/// </summary>

		public void Connect (IPEndPoint externalIP, IPEndPoint internalIP)
		{
			Disconnect();
			mTcp.Connect(internalIP ?? externalIP);
		}

		public void Disconnect ()
		{
			if (mTcp.stage == TcpProtocol.Stage.NotConnected) return;
			bool wasConnected = mTcp.isConnected;
			mTcp.Disconnect();
			mIsJoining = false;
			mChannelID = 0;
			if (wasConnected && onDisconnect != null) onDisconnect();
		}

		public void JoinChannel (int channelID)
		{
			if (!isConnected) return;
			mIsJoining = true;
			BinaryWriter writer = mTcp.BeginSend(Packet.RequestJoinChannel);
			writer.Write(channelID);
			mTcp.EndSend();
		}

		public void LeaveChannel ()
		{
			if (!isConnected) return;
			mTcp.BeginSend(Packet.RequestLeaveChannel);
			mTcp.EndSend();
		}

		/// <summary>
		/// Start a packet to the server; write its payload, then call EndSend.
		/// </summary>

		public BinaryWriter BeginSend (byte packetID)
		{
			return mTcp.BeginSend(packetID);
		}

		public void EndSend ()
		{
			mTcp.EndSend();
		}

		/// <summary>
		/// Move the connection on and handle every packet that has arrived.
		/// </summary>

		public void ProcessPackets ()
		{
			if (mTcp.stage == TcpProtocol.Stage.Connecting)
			{
				string result = mTcp.ConnectResult();
				if (result == null) return;

				if (result.Length > 0)
				{
					if (onConnect != null) onConnect(false, result);
					return;
				}

				// identify ourselves; the server answers with our id
				BinaryWriter writer = mTcp.BeginSend(Packet.RequestID);
				writer.Write(TcpProtocol.version);
				writer.Write(playerName ?? string.Empty);
				mTcp.EndSend();
			}

			Buffer buffer;
			bool received = false;
			while (mTcp.stage != TcpProtocol.Stage.NotConnected && mTcp.ReceivePacket(out buffer))
			{
				BinaryReader reader = buffer.BeginReading();
				Packet packet = (Packet)reader.ReadByte();
				ProcessPacket(packet, reader);
				buffer.Recycle();
				received = true;
			}

			// The end of the connection is reported on the next poll after the last packets, so that
			// what the handlers queued from them (the host's goodbye) is handled before it.
			if (mTcp.isClosed && !received)
			{
				bool wasVerifying = mTcp.stage == TcpProtocol.Stage.Verifying;
				if (wasVerifying)
				{
					mTcp.Disconnect();
					if (onConnect != null) onConnect(false, "The server closed the connection");
				}
				else Disconnect();
			}
		}

		void ProcessPacket (Packet packet, BinaryReader reader)
		{
			switch (packet)
			{
				case Packet.ResponseID:
				{
					mTcp.id = reader.ReadInt32();
					mTcp.stage = TcpProtocol.Stage.Connected;
					if (onConnect != null) onConnect(true, null);
					break;
				}
				case Packet.ResponseJoinChannel:
				{
					int channelID = reader.ReadInt32();
					bool success = reader.ReadBoolean();
					string message = reader.ReadString();
					mIsJoining = false;
					if (success) mChannelID = channelID;
					if (onJoinChannel != null) onJoinChannel(success, message);
					break;
				}
				case Packet.ResponseLeaveChannel:
				{
					mChannelID = 0;
					if (onLeaveChannel != null) onLeaveChannel();
					break;
				}
				case Packet.Error:
				{
					string message = reader.ReadString();
					// an error while identifying is the server turning us away
					if (mTcp.stage == TcpProtocol.Stage.Verifying)
					{
						mTcp.Disconnect();
						if (onConnect != null) onConnect(false, message);
					}
					else if (onError != null) onError(message);
					break;
				}
				default:
				{
					OnPacket handler;
					if (packetHandlers.TryGetValue((byte)packet, out handler) && handler != null)
						handler(packet, reader, mTcp.tcpEndPoint);
					break;
				}
			}
		}
	}
}
