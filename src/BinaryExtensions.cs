/*
 * Extension methods that write an object array to a BinaryWriter as an int count followed by each
 * element through TNet.Serialization, and read it back. Reads and CombineArrays return cached
 * arrays keyed by length from a static dictionary shared by all callers. The result is therefore
 * overwritten by the next call that uses the same length and must be copied if it is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Add-on methods to reading and writing objects to binary.
/// </summary>

public static class BinaryExtensions
{
	/// <summary>
	/// Temporary array storage to avoid unnecessary allocations.
	/// </summary>

	static Dictionary<byte, object[]> mTemp = new Dictionary<byte, object[]>();

	/// <summary>
	/// Get a temporary buffer of the specified size.
	/// </summary>

	static object[] GetTempBuffer (int count)
	{
		// A count above 255 cannot be a byte key, so it gets a fresh array every time.
		if (count > byte.MaxValue) return new object[count];

		object[] buffer;
		if (!mTemp.TryGetValue((byte)count, out buffer) || buffer.Length != count)
		{
			buffer = new object[count];
			mTemp[(byte)count] = buffer;
		}
		return buffer;
	}

	/// <summary>
	/// For convenience, allow writing of an array of objects.
	/// </summary>

	public static void WriteArray (this BinaryWriter bw, params object[] objs)
	{
		TNet.Serialization.WriteInt(bw, objs.Length);
		// Only the zero count is written for an empty array.
		if (objs.Length == 0) return;
		for (int i = 0, imax = objs.Length; i < imax; ++i)
			TNet.Serialization.WriteObject(bw, objs[i]);
	}

	/// <summary>
	/// Convenience method allowing retrieval of an array from Binary.
	/// </summary>

	static public object[] ReadArray (this BinaryReader reader)
	{
		int len = TNet.Serialization.ReadInt(reader);
		// Checked before anything is allocated. With a seekable stream of length 100 at position
		// 4, lengths up to 96 pass and 200 throws IOException; non-seekable streams get only the
		// negative check.
		CheckArrayLength(reader, len);
		// A zero count reads back as null, not as an empty array.
		if (len == 0) return null;
		object[] objs = BinaryExtensions.GetTempBuffer(len);
		for (int i = 0; i < len; ++i)
			objs[i] = TNet.Serialization.ReadObject(reader);
		return objs;
	}

	/// <summary>
	/// Convenience method allowing retrieval of an array from Binary.
	/// </summary>

	static public object[] ReadArray (this BinaryReader reader, object obj)
	{
		int count = TNet.Serialization.ReadInt(reader);
		CheckArrayLength(reader, count);
		// The caller's object takes slot 0, e.g. a count of 2 gives a buffer of 3; a count of 0
		// still returns a one-element array.
		int len = count + 1;
		object[] objs = BinaryExtensions.GetTempBuffer(len);
		objs[0] = obj;
		for (int i = 1; i < len; ++i)
			objs[i] = TNet.Serialization.ReadObject(reader);
		return objs;
	}

	/// <summary>
	/// Ensure that an array length read from the stream is not negative and does not exceed the remaining data.
	/// </summary>

	static void CheckArrayLength (BinaryReader reader, int len)
	{
		Stream stream = reader.BaseStream;
		if (len < 0 || (stream.CanSeek && len > stream.Length - stream.Position))
			throw new IOException("Invalid array length: " + len);
	}

	/// <summary>
	/// Same as array concat, but faster and doesn't generate garbage.
	/// </summary>

	static public object[] CombineArrays (object obj, params object[] objs)
	{
		int len = objs.Length;
		// The result is a shared temp buffer, so it is overwritten by the next call of the same
		// total length.
		object[] temp = BinaryExtensions.GetTempBuffer(len + 1);
		temp[0] = obj;
		for (int i = 0; i < len; ++i) temp[i + 1] = objs[i];
		return temp;
	}
}
