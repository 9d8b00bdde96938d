// Engine stand-in: the PNG encoding that Texture2D.EncodeToPNG gives (RGBA, 8 bits, zlib through .NET).
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	static class Png
	{
		public static byte[] Encode(int width, int height, Color[] pixels)
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			WriteInt(header, width); WriteInt(header, height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] t = Encoding.ASCII.GetBytes(type);
			s.Write(t); s.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Linq.Enumerable.Concat(t, data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}
}
