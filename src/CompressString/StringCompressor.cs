/*
 * Two separate round-trip pairs. Compress and Decompress turn a byte array into raw Deflate data
 * and back. CompressString and DecompressString gzip a string's UTF-8 bytes, put the uncompressed
 * length in front, and return Base64 text. Each method only reads what its own partner writes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System;

namespace CompressString
{
	internal static class StringCompressor
	{
		public static byte[] Compress(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			// The using block must end before ToArray, because disposing the DeflateStream writes
			// its final compressed block into output.
			using (DeflateStream dstream = new DeflateStream(output, CompressionLevel.Optimal))
			{
				dstream.Write(data, 0, data.Length);
			}
			return output.ToArray();
		}
		
		public static byte[] Decompress(byte[] data)
		{
			MemoryStream input = new MemoryStream();
			input.Write(data, 0, data.Length);
			// Rewinding is needed so the decompressor starts reading at the first written byte.
			input.Position = 0;
			MemoryStream output = new MemoryStream();
			using (DeflateStream dstream = new DeflateStream(input, CompressionMode.Decompress))
			{
				dstream.CopyTo(output);
			}
			return output.ToArray();
		}

		
		
		public static string  CompressString(string text)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(text);
			var memoryStream = new MemoryStream();
			// leaveOpen is true so memoryStream can still be read after the gzip stream is
			// disposed and flushed.
			using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
			{
				gZipStream.Write(buffer, 0, buffer.Length);
			}

			memoryStream.Position = 0;

			var compressedData = new byte[memoryStream.Length];
			memoryStream.Read(compressedData, 0, compressedData.Length);

			var gZipBuffer = new byte[compressedData.Length + 4];
			Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
			// The first 4 bytes hold the uncompressed byte count in BitConverter order; for "abc"
			// the count is 3, stored as 03 00 00 00 on little-endian hosts.
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
			return Convert.ToBase64String(gZipBuffer);
		}

		public static string  DecompressString(string compressedText)
		{
			byte[] gZipBuffer = Convert.FromBase64String(compressedText);
			using (var memoryStream = new MemoryStream())
			{
				// The length prefix sizes the output buffer, and ReadExactly throws if the gzip
				// data yields fewer bytes than that.
				int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
				memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

				var buffer = new byte[dataLength];

				memoryStream.Position = 0;
				using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
				{
					gZipStream.ReadExactly(buffer, 0, buffer.Length);
				}

				return Encoding.UTF8.GetString(buffer);
			}

		}
	}
}
