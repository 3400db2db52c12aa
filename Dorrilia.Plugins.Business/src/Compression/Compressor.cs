/*
 * Compresses and decompresses byte arrays with GZip in memory. Each call builds its own streams,
 * so calls share no state.
 */
using System.IO;
using System.IO.Compression;

namespace Dorrilia.Plugins.Business.Compression
{
    public class Compressor : Dorrilia.Spreadsheet.Interfaces.ICompressor
    {
        public byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            {
                using (var compressor = new GZipStream(compressedStream, CompressionMode.Compress))
                {
                    compressor.Write(data, 0, data.Length);
                }
                // The GZip stream has already been disposed here, which flushes its final block
                // and footer into the buffer; reading the buffer before that would give truncated
                // output.
                return compressedStream.ToArray();
            }
        }

        public byte[] Decompress(byte[] data)
        {
            using (var compressedStream = new MemoryStream(data))
            using (var decompressor = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (var originalStream = new MemoryStream())
            {
                decompressor.CopyTo(originalStream);
                return originalStream.ToArray();
            }
        }
    }
}
