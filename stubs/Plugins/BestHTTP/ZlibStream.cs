// Stand-in for BestHTTP's zlib decompression: hands on to System.IO.Compression (GZIP data, or zlib where there is no GZIP header).
using System.IO;
using System.IO.Compression;

namespace BestHTTP.Decompression.Zlib
{
	public static class ZlibStream
	{
		public static byte[] UncompressBuffer(byte[] compressed)
		{
			using (var input = new MemoryStream(compressed))
			using (Stream unzip = compressed.Length > 1 && compressed[0] == 0x1f && compressed[1] == 0x8b ? new GZipStream(input, CompressionMode.Decompress) : new ZLibStream(input, CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				unzip.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
