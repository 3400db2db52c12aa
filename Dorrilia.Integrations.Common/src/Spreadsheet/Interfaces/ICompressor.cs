/*
 * Contract for compressing and decompressing whole byte arrays.
 */
namespace Dorrilia.Spreadsheet.Interfaces
{
    public interface ICompressor
    {
        byte[] Compress(byte[] data);

        byte[] Decompress(byte[] data);
    }
}
