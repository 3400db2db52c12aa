/*
 * Declares the factory contract that builds a login dialog view model from a
 * TryUniversalLoginMessage, on top of the generic view model factory members.
 */
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Authentication.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Authentication.UI.Interfaces
{
    public interface IUniversalLoginDialogViewModelFactory : IViewModelFactory<UniversalLoginDialogViewModel>
    {
        UniversalLoginDialogViewModel Create(TryUniversalLoginMessage tryUniversalLoginMessage);
    }
}
