/*
 * Extends IRange with a string Name; INamedRangeRepository's CreateUpdate and Delete take ranges
 * of this type.
 */
namespace Dorrilia.Spreadsheet.Range
{
    public interface INamedRange : IRange
    {
        string Name { get; }
    }
}
