/*
 * Declares the factory contract that builds a logout dialog view model from a
 * TryUniversalLogoutMessage, on top of the generic view model factory members.
 */
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Authentication.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Authentication.UI.Interfaces
{
    public interface IUniversalLogoutDialogViewModelFactory : IViewModelFactory<UniversalLogoutDialogViewModel>
    {
        UniversalLogoutDialogViewModel Create(TryUniversalLogoutMessage tryUniversalLoginMessage);
    }
}
