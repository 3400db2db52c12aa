using System.Windows.Input;

namespace Dorrilia.Core.WPF.UI
{
    /// <summary>
    /// The wait cursor of Dorrilia.WPF.UI under the name the Excel GUI imports.
    /// </summary>
    public class WaitCursor : Dorrilia.WPF.UI.Classes.WaitCursor
    {
        public WaitCursor(Cursor cursor = null) : base(cursor)
        {
        }
    }
}
