/*
 * Marker interface that names the factory for the about dialog's view model.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Factories
{
    public interface IAboutDialogViewModelFactory : IViewModelFactory<AboutViewModel>
    {
    }
}
