// Stand-in for the Unity engine: the image file that a screenshot writes. Nothing is drawn, so
// the image is a PNG of one colour.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class BlankPng
	{
		static readonly uint[] s_crcTable = MakeCrcTable();

		// Writes a width x height PNG (8-bit RGB) filled with the colour.
		internal static void Write(string path, int width, int height, Color32 colour)
		{
			var header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.WriteByte(8);	// bits per channel
			header.WriteByte(2);	// colour type: RGB
			header.WriteByte(0);	// compression: deflate
			header.WriteByte(0);	// filter method
			header.WriteByte(0);	// no interlace

			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 3];	// filter byte 0, then the pixels
				for (int x = 0; x < width; x++)
				{
					row[1 + x * 3] = colour.r;
					row[2 + x * 3] = colour.g;
					row[3 + x * 3] = colour.b;
				}
				for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
			}

			string directory = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(directory);
			using (var file = File.Create(path))
			{
				file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				WriteChunk(file, "IHDR", header.ToArray());
				WriteChunk(file, "IDAT", pixels.ToArray());
				WriteChunk(file, "IEND", new byte[0]);
			}
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteBigEndian(stream, (uint)data.Length);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteBigEndian(stream, crc ^ 0xFFFFFFFFu);
		}

		static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static void WriteBigEndian(Stream stream, uint value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}
	}
}
