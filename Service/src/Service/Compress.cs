using System.IO;
using System.IO.Compression;

namespace Service
{
    /// <summary>
    /// Сжатие потоков GZip
    /// </summary>
    public static class Compress
    {
        /// <summary>
        /// Compresses the whole stream, from its start.
        /// </summary>
        public static byte[] CompressStream(Stream stream)
        {
            stream.Position = 0;
            using (MemoryStream result = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(result, CompressionMode.Compress, true))
                    stream.CopyTo(zip);
                return result.ToArray();
            }
        }

        public static byte[] DecompressStream(Stream stream)
        {
            stream.Position = 0;
            using (MemoryStream result = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress, true))
                    zip.CopyTo(result);
                return result.ToArray();
            }
        }
    }
}
