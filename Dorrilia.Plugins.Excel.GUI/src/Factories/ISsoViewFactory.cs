using Dorrilia.Plugins.Excel.GUI.ViewModels;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
    public interface ISsoViewFactory
    {
        /// <summary>
        /// Create and display modal sso Dialog view
        /// </summary>
        /// <param name="vm">the sso view model.</param>
        bool CreateAndShowDialog(SsoAuthViewModel vm);
    }
}
