/*
 * Defines a contract for compressing and decompressing byte arrays.
 */
namespace Dorrilia.Spreadsheet.Interfaces
{
    public interface ICompressor
    {
        byte[] Compress(byte[] data);

        byte[] Decompress(byte[] data);
    }
}
