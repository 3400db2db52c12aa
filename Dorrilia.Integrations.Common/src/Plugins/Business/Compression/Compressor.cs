/*
 * GZip-compresses and decompresses whole byte arrays in memory; each call builds and disposes its
 * own streams.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Plugins.Business.Compression
{
    [ExcludeFromCodeCoverage]
    public class Compressor : ICompressor
    {
        public byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                // The GZip stream must be disposed before output is read, since disposal writes
                // the final block and footer; it also closes output, and ToArray still works on a
                // closed MemoryStream.
                using (GZipStream gZipStream = new GZipStream(output, CompressionMode.Compress))
                {
                    gZipStream.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        public byte[] Decompress(byte[] data)
        {
            using (MemoryStream inputStream = new MemoryStream(data))
            {
                using (GZipStream gZipStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Copies until the end of the GZip data; input that is not valid GZip
                        // throws InvalidDataException.
                        gZipStream.CopyTo(output);

                        return output.ToArray();
                    }
                }
            }
        }
    }
}
