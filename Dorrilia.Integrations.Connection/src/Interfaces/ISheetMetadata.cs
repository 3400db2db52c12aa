/*
 * Extends connection metadata with a read-only sheet id and a settable tab prefix, sheet name and
 * tab color.
 */
#region Using Directives

using System.Drawing;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ISheetMetadata : IConnectionMetadata
    {
        long SheetId { get; }
        
        string SheetTabPrefix { get; set; }

        string SheetName { get; set; }

        Color SheetTabColor { get; set; }
    }
}
