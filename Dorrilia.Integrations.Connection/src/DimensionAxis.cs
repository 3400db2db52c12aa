/*
 * Names the grid axis of a dimension; None is the zero default.
 */
namespace Dorrilia.Integrations.Connection
{
    public enum DimensionAxis
    {
        None,
        Row,
        Column,
        Page,
    }
}
