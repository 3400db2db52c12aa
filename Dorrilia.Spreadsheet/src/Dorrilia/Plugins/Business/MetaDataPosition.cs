/*
 * Lists Pages, Rows and Columns; Pages is the zero default.
 */
namespace Dorrilia.Plugins.Business
{
    public enum MetaDataPosition
    {
        Pages,
        Rows,
        Columns
    }
}
