/*
 * A ribbon control part giving one bitmap per size: 16, 32, 48, 64 and 128, with no 24.
 */
using System.Drawing;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasIcons
    {
        Bitmap Icon16 { get; }

        Bitmap Icon32 { get; }

        Bitmap Icon48 { get; }

        Bitmap Icon64 { get; }

        Bitmap Icon128 { get; }
    }
}
