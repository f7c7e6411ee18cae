using System.IO;
using System.IO.Compression;

namespace Galteren.Utility
{
    internal static class MobileUtil
    {
        /// <summary>
        /// GZip of the stream from its current position.
        /// </summary>
        public static byte[] Compress(Stream stream)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    stream.CopyTo(gzip);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// The decompressed bytes, readable from position 0.
        /// </summary>
        public static Stream Decompress(byte[] data)
        {
            return new MemoryStream(PelneLio.Compression.DeCompress(data));
        }
    }
}
