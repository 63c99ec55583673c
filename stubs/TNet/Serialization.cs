/*
 * Stand-in for TNet's Serialization helpers: an int and a tagged object written to and read from a
 * binary stream. Covers null and the value types the game's net messages carry (bool, byte, int,
 * float, string, byte[]). Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.IO;

namespace TNet
{
	public static class Serialization
	{
		enum TypeCode : byte
		{
			Null,
			Bool,
			Byte,
			Int,
			Float,
			String,
			ByteArray,
		}

		static public void WriteInt (BinaryWriter bw, int val)
		{
			bw.Write(val);
		}

		static public int ReadInt (BinaryReader reader)
		{
			return reader.ReadInt32();
		}

		/// <summary>
		/// Write a type tag followed by the value.
		/// </summary>

		static public void WriteObject (BinaryWriter bw, object obj)
		{
			if (obj == null) { bw.Write((byte)TypeCode.Null); return; }

			switch (obj)
			{
				case bool v: bw.Write((byte)TypeCode.Bool); bw.Write(v); break;
				case byte v: bw.Write((byte)TypeCode.Byte); bw.Write(v); break;
				case int v: bw.Write((byte)TypeCode.Int); bw.Write(v); break;
				case float v: bw.Write((byte)TypeCode.Float); bw.Write(v); break;
				case string v: bw.Write((byte)TypeCode.String); bw.Write(v); break;
				case byte[] v: bw.Write((byte)TypeCode.ByteArray); WriteInt(bw, v.Length); bw.Write(v); break;
				default: throw new NotSupportedException("TNet.Serialization can't write " + obj.GetType());
			}
		}

		/// <summary>
		/// Read back a value written by WriteObject.
		/// </summary>

		static public object ReadObject (BinaryReader reader)
		{
			TypeCode type = (TypeCode)reader.ReadByte();

			switch (type)
			{
				case TypeCode.Null: return null;
				case TypeCode.Bool: return reader.ReadBoolean();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.Int: return reader.ReadInt32();
				case TypeCode.Float: return reader.ReadSingle();
				case TypeCode.String: return reader.ReadString();
				case TypeCode.ByteArray:
				{
					int len = ReadInt(reader);
					byte[] data = reader.ReadBytes(len);
					if (data.Length != len) throw new EndOfStreamException();
					return data;
				}
				default: throw new IOException("TNet.Serialization: unknown type tag " + (byte)type);
			}
		}
	}
}
