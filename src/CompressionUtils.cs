/*
 * Gzip helpers built on Ionic.Zlib and in-memory streams. Text is first encoded as UTF-8 into a
 * reusable buffer, and then only the bytes written are compressed. Both decompress paths share one
 * inner routine that returns a filled stream, and the text path rewinds that stream before reading
 * it.
 */
using System.Text;
using System.IO;
using Ionic.Zlib;

/// Helper class for compressing and uncompressing data using standard methods
//  such as gzip.
public static class CompressionUtils
{
	/// <summary>
	/// Grows the buffer only when it is too small, so it can be longer than the data. Pass the
	/// returned count as dataSize, never buffer.Length.
	/// </summary>
	public static int GetBytesBuffered(string data, ref byte[] buffer)
	{
		int byteCount = Encoding.UTF8.GetByteCount(data);
		if(buffer == null || buffer.Length < byteCount) {
			buffer = new byte[byteCount];
		}

		return Encoding.UTF8.GetBytes(data, 0, data.Length, buffer, 0);
	}

	// Compresses a binary file with the Gzip algorithm and deflate compression.
	// data: The uncompressed data.
	// returns the compressed data in a new byte[].
	public static byte[] CompressBinaryGzip(byte[] data, int dataSize)
	{
		byte[] compressedData = null;
		using(MemoryStream intStream = new MemoryStream())
		{
			using(MemoryStream readFrom = new MemoryStream(data, 0, dataSize))
			{
				// The true argument leaves intStream open, so closing the compressor writes the
				// gzip trailer and intStream can still be read with ToArray.
				using(Stream compressor = new GZipStream(intStream, CompressionMode.Compress, true))
				{
					byte[] buffer = new byte[1024];
					int nRead;
					while((nRead = readFrom.Read(buffer, 0, buffer.Length)) != 0) {
						compressor.Write(buffer, 0, nRead);
					}
				}
			}
			compressedData = intStream.ToArray();
		}

		return compressedData;
	}

	// Decompresses and converts the data to a string assuming the underlying data is text and UTF8 encoded.
	public static string DecompressTextGzip(byte[] compressedData)
	{
		string outputString = string.Empty;

		using(MemoryStream outputStream = DecompressGzipInternal(compressedData)) {
			// Writing left the position at the end, and reading from there would return an empty
			// string.
			outputStream.Seek(0, SeekOrigin.Begin);

			// Reads as UTF-8 unless a byte-order mark names another encoding.
			using(StreamReader str = new StreamReader(outputStream, true)) {
				outputString = str.ReadToEnd();
			}
		}

		return outputString;
	}

	// Decompresses the data that is of any binary format.
	public static byte[] DecompressBinaryGzip(byte[] compressedData)
	{
		byte[] decompressedData = null;
		using(MemoryStream outputStream = DecompressGzipInternal(compressedData)) {
			decompressedData = outputStream.ToArray();
		}

		return decompressedData;
	}

	private static MemoryStream DecompressGzipInternal(byte[] compressedData)
	{
		MemoryStream outputStream = new MemoryStream();
		using(MemoryStream inStream = new MemoryStream(compressedData)) {
			using(Stream decompressor = new GZipStream(inStream, CompressionMode.Decompress, false)) {
				byte[] buffer = new byte[1024];
				int nRead;
				while((nRead = decompressor.Read(buffer, 0, buffer.Length)) != 0) {
					outputStream.Write(buffer, 0, nRead);
				}
			}
		}

		return outputStream;
	}
}
