/*
 * Stand-in for TNet's GameServer: a TCP server on this machine that takes in players (TNet.GameClient
 * connections), gives each an id, lets them join a channel and hands every other packet they send to
 * onCustomPacket. It runs no thread of its own: its owner calls Update each frame on the main thread.
 * Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace TNet
{
	/// <summary>
	/// A player connected to the server.
	/// </summary>

	public class TcpPlayer : TcpProtocol
	{
		/// <summary>
		/// Channel the player is in (0: none).
		/// </summary>

		public int channelID = 0;
	}

	public class GameServer
	{
		public delegate void OnPlayerAction (TcpPlayer player);
		public delegate void OnCustomPacket (TcpPlayer player, Packet request, BinaryReader reader);

		/// <summary>
		/// A player has identified itself.
		/// </summary>

		public OnPlayerAction onPlayerConnect;

		/// <summary>
		/// An identified player has gone.
		/// </summary>

		public OnPlayerAction onPlayerDisconnect;

		/// <summary>
		/// A packet the server doesn't handle itself, from an identified player.
		/// </summary>

		public OnCustomPacket onCustomPacket;

		TcpListener mListener;
		List<TcpPlayer> mPlayers = new List<TcpPlayer>();
		int mNextID = 0;

		public bool isActive { get { return mListener != null; } }
		public int tcpPort { get { return mListener != null ? ((IPEndPoint)mListener.LocalEndpoint).Port : 0; } }

		/// <summary>
		/// Identified players.
		/// </summary>

		public List<TcpPlayer> players
		{
			get { return mPlayers.FindAll(p => p.isConnected); }
		}

		/// <summary>
		/// Listen on the TCP port of every local address.
		/// </summary>

		public bool Start (int port)
		{
			Stop();
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return false;
			}
			mListener = listener;
			return true;
		}

		/// <summary>
		/// Close every connection and stop listening.
		/// </summary>

		public void Stop ()
		{
			if (mListener != null)
			{
				mListener.Stop();
				mListener = null;
			}
			foreach (TcpPlayer p in mPlayers) RemovePlayer(p);
			mPlayers.Clear();
		}

		/// <summary>
		/// Take in new connections and handle what each player sent.
		/// </summary>

		public void Update ()
		{
			if (mListener == null) return;

			while (mListener != null && mListener.Pending())
			{
				TcpPlayer player = new TcpPlayer();
				player.StartReceiving(mListener.AcceptSocket());
				mPlayers.Add(player);
			}

			for (int i = 0; i < mPlayers.Count; )
			{
				TcpPlayer player = mPlayers[i];
				Buffer buffer;
				while (player.stage != TcpProtocol.Stage.NotConnected && player.ReceivePacket(out buffer))
				{
					BinaryReader reader = buffer.BeginReading();
					ProcessPacket(player, (Packet)reader.ReadByte(), reader);
					buffer.Recycle();
				}

				if (player.isClosed || player.stage == TcpProtocol.Stage.NotConnected)
				{
					mPlayers.RemoveAt(i);
					RemovePlayer(player);
				}
				else ++i;
			}
		}

		void RemovePlayer (TcpPlayer player)
		{
			bool wasConnected = player.isConnected;
			player.Disconnect();
			if (wasConnected && onPlayerDisconnect != null) onPlayerDisconnect(player);
		}

		void ProcessPacket (TcpPlayer player, Packet packet, BinaryReader reader)
		{
			if (player.stage == TcpProtocol.Stage.Verifying)
			{
				// the first packet must identify the player
				if (packet == Packet.RequestID && reader.ReadInt32() == TcpProtocol.version)
				{
					player.name = reader.ReadString();
					player.id = ++mNextID;
					player.stage = TcpProtocol.Stage.Connected;
					player.BeginSend(Packet.ResponseID).Write(player.id);
					player.EndSend();
					if (onPlayerConnect != null) onPlayerConnect(player);
				}
				else
				{
					player.BeginSend(Packet.Error).Write("Version mismatch");
					player.EndSend();
					player.Disconnect();
				}
				return;
			}

			switch (packet)
			{
				case Packet.RequestJoinChannel:
				{
					int channelID = reader.ReadInt32();
					player.channelID = channelID;
					BinaryWriter writer = player.BeginSend(Packet.ResponseJoinChannel);
					writer.Write(channelID);
					writer.Write(true);
					writer.Write(string.Empty);
					player.EndSend();
					break;
				}
				case Packet.RequestLeaveChannel:
				{
					player.channelID = 0;
					player.BeginSend(Packet.ResponseLeaveChannel);
					player.EndSend();
					break;
				}
				default:
				{
					if (onCustomPacket != null) onCustomPacket(player, packet, reader);
					break;
				}
			}
		}
	}
}
