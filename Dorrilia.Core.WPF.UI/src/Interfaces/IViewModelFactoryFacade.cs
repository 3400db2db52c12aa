using Dorrilia.Integrations.Authentication.UI.Interfaces;

namespace Dorrilia.Core.WPF.UI.Interfaces
{
    /// <summary>
    /// The view model factories a view factory uses: the shared remap factory and the universal login/logout factories.
    /// </summary>
    public interface IViewModelFactoryFacade : Dorrilia.Integrations.Common.UI.Interfaces.IViewModelFactoryFacade
    {
        IUniversalLoginDialogViewModelFactory UniversalLoginDialogViewModelFactory { get; }

        IUniversalLogoutDialogViewModelFactory UniversalLogoutDialogViewModelFactory { get; }
    }
}
