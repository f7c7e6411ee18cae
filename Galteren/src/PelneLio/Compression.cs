/*
 * Gzips message text as UTF-8 through MobileUtil.Compress and gunzips bytes back, while
 * MobileUtil.Decompress wraps DeCompress's result in a stream, so both directions use one gzip
 * format.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Galteren.Utility;

namespace Galteren.PelneLio
{
    /// <summary>
    /// GZip of the message bodies.
    /// </summary>
    internal static class Compression
    {
        public static byte[] Compress(string text)
        {
            return MobileUtil.Compress(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        public static byte[] DeCompress(byte[] data)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                // The output is raw bytes, not text, so callers decode it themselves.
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
