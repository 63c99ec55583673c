/*
 * Stand-in for TNet's Buffer: a byte buffer written through a BinaryWriter and read back through a
 * BinaryReader, with a small pool so packets can be recycled. Part of the TNet replacement in stubs/TNet.
 */
using System.Collections.Generic;
using System.IO;

namespace TNet
{
	public class Buffer
	{
		static Stack<Buffer> mPool = new Stack<Buffer>();

		MemoryStream mStream = new MemoryStream();
		BinaryWriter mWriter;
		BinaryReader mReader;

		Buffer ()
		{
			mWriter = new BinaryWriter(mStream);
			mReader = new BinaryReader(mStream);
		}

		/// <summary>
		/// Number of bytes held.
		/// </summary>

		public int size { get { return (int)mStream.Length; } }

		/// <summary>
		/// Take an empty buffer from the pool, or make one.
		/// </summary>

		static public Buffer Create ()
		{
			lock (mPool)
			{
				if (mPool.Count > 0) return mPool.Pop();
			}
			return new Buffer();
		}

		/// <summary>
		/// Empty the buffer and return it to the pool.
		/// </summary>

		public void Recycle ()
		{
			mStream.SetLength(0);
			lock (mPool) mPool.Push(this);
		}

		/// <summary>
		/// Start writing from the beginning, dropping what the buffer held.
		/// </summary>

		public BinaryWriter BeginWriting ()
		{
			mStream.SetLength(0);
			return mWriter;
		}

		/// <summary>
		/// Finish writing; the buffer then holds what was written.
		/// </summary>

		public void EndWriting ()
		{
			mWriter.Flush();
		}

		/// <summary>
		/// Start reading from the beginning of the held bytes.
		/// </summary>

		public BinaryReader BeginReading ()
		{
			mStream.Position = 0;
			return mReader;
		}

		/// <summary>
		/// Replace the contents with a copy of the given bytes.
		/// </summary>

		public void Set (byte[] data, int offset, int count)
		{
			mStream.SetLength(0);
			mStream.Write(data, offset, count);
		}

		/// <summary>
		/// Copy of the held bytes.
		/// </summary>

		public byte[] ToArray ()
		{
			return mStream.ToArray();
		}
	}
}
