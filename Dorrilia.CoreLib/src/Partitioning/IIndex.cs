/*
 * Declares a readable and writable 64-bit index for an object.
 */
namespace Dorrilia.CoreLib.Partitioning
{
    public interface IIndex
    {
        long Index { get; set; }
    }
}
