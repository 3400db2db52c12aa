/*
 * ChangesPanel is 0, the sole member and also the default value.
 */
namespace Dorrilia.Plugins.Excel.GUI.Models
{
    internal enum OneInstancePerWindowControlTypes
    {
        ChangesPanel = 0
    }
}
