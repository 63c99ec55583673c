/*
 * Stand-in for TNet's TcpProtocol: one TCP connection carrying packets framed as
 * [int32 length][byte packet id][payload]. Connecting is started in the background and polled; data
 * is read only when the socket has some, so a caller polls it each frame from the main thread.
 * Used by the client (TNet.GameClient) and for each player of the server (TNet.TcpPlayer).
 * Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TNet
{
	public class TcpProtocol
	{
		public enum Stage
		{
			NotConnected,
			Connecting,
			Verifying,
			Connected,
		}

		/// <summary>
		/// Version of this replacement's own handshake, checked by the server.
		/// </summary>

		public const int version = 1;

		public Stage stage = Stage.NotConnected;

		/// <summary>
		/// Player id given by the server, and the name the player gave.
		/// </summary>

		public int id = 0;
		public string name = "Guest";

		public IPEndPoint tcpEndPoint;

		Socket mSocket;
		Task mConnecting;
		byte[] mTemp = new byte[8192];
		MemoryStream mIn = new MemoryStream();
		Buffer mOut;

		public bool isConnected { get { return stage == Stage.Connected; } }
		public bool isTryingToConnect { get { return stage == Stage.Connecting || stage == Stage.Verifying; } }

		public bool noDelay
		{
			get { return mSocket != null && mSocket.NoDelay; }
			set { if (mSocket != null) mSocket.NoDelay = value; }
		}

		/// <summary>
		/// Start connecting to the endpoint; ConnectResult reports how it ended.
		/// </summary>

		public void Connect (IPEndPoint endPoint)
		{
			Disconnect();
			tcpEndPoint = endPoint;
			mSocket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			stage = Stage.Connecting;
			mConnecting = mSocket.ConnectAsync(endPoint);
		}

		/// <summary>
		/// While connecting: null if still waiting, else string.Empty on success (stage Verifying)
		/// or the error text on failure (stage NotConnected).
		/// </summary>

		public string ConnectResult ()
		{
			if (stage != Stage.Connecting || mConnecting == null) return string.Empty;
			if (!mConnecting.IsCompleted) return null;

			Exception error = mConnecting.Exception;
			mConnecting = null;

			if (error != null)
			{
				Exception inner = error.GetBaseException();
				Close();
				return "Unable to connect to " + tcpEndPoint + ": " + inner.Message;
			}
			stage = Stage.Verifying;
			return string.Empty;
		}

		/// <summary>
		/// Take over a socket accepted by a listener.
		/// </summary>

		public void StartReceiving (Socket socket)
		{
			mSocket = socket;
			tcpEndPoint = (IPEndPoint)socket.RemoteEndPoint;
			stage = Stage.Verifying;
		}

		/// <summary>
		/// Start a new outgoing packet; write its payload, then call EndSend.
		/// </summary>

		public BinaryWriter BeginSend (byte packetID)
		{
			mOut = Buffer.Create();
			BinaryWriter writer = mOut.BeginWriting();
			writer.Write(packetID);
			return writer;
		}

		public BinaryWriter BeginSend (Packet packet)
		{
			return BeginSend((byte)packet);
		}

		/// <summary>
		/// Send the packet started by BeginSend.
		/// </summary>

		public void EndSend ()
		{
			if (mOut == null) return;
			mOut.EndWriting();
			SendBytes(mOut.ToArray());
			mOut.Recycle();
			mOut = null;
		}

		/// <summary>
		/// Send a whole packet (packet id and payload) as one frame.
		/// </summary>

		public bool SendBytes (byte[] packet)
		{
			if (mSocket == null || stage == Stage.Connecting || stage == Stage.NotConnected) return false;

			byte[] frame = new byte[4 + packet.Length];
			BitConverter.GetBytes(packet.Length).CopyTo(frame, 0);
			packet.CopyTo(frame, 4);
			try
			{
				mSocket.Send(frame);
				return true;
			}
			catch (Exception)
			{
				// the other side is gone; ReceivePacket reports it
				return false;
			}
		}

		/// <summary>
		/// Take the next complete packet, if one has arrived, without blocking. The buffer holds
		/// the packet id followed by the payload. Returns false with isClosed set once the
		/// connection has ended.
		/// </summary>

		public bool ReceivePacket (out Buffer buffer)
		{
			buffer = null;
			if (mSocket == null || stage == Stage.Connecting) return false;

			try
			{
				while (mSocket.Available > 0)
				{
					int count = mSocket.Receive(mTemp, Math.Min(mTemp.Length, mSocket.Available), SocketFlags.None);
					if (count <= 0) break;
					mIn.Seek(0, SeekOrigin.End);
					mIn.Write(mTemp, 0, count);
				}
				// readable with nothing to read: the other side closed the connection
				if (mSocket.Available == 0 && mSocket.Poll(0, SelectMode.SelectRead) && mSocket.Available == 0 && !HasFrame())
				{
					isClosed = true;
					return false;
				}
			}
			catch (Exception)
			{
				isClosed = true;
				return false;
			}

			if (!HasFrame()) return false;

			byte[] data = mIn.GetBuffer();
			int size = BitConverter.ToInt32(data, 0);
			buffer = Buffer.Create();
			buffer.Set(data, 4, size);

			// keep what follows the frame
			int rest = (int)mIn.Length - 4 - size;
			System.Buffer.BlockCopy(data, 4 + size, data, 0, rest);
			mIn.SetLength(rest);
			return true;
		}

		/// <summary>
		/// Set when ReceivePacket found the connection ended.
		/// </summary>

		public bool isClosed { get; private set; }

		bool HasFrame ()
		{
			if (mIn.Length < 4) return false;
			int size = BitConverter.ToInt32(mIn.GetBuffer(), 0);
			return mIn.Length >= 4 + size;
		}

		/// <summary>
		/// Close the connection (the other side sees it end).
		/// </summary>

		public void Disconnect ()
		{
			Close();
		}

		void Close ()
		{
			if (mSocket != null)
			{
				try { mSocket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
				mSocket.Close();
				mSocket = null;
			}
			mConnecting = null;
			mIn.SetLength(0);
			isClosed = false;
			stage = Stage.NotConnected;
		}
	}
}
