/*
 * Ninject bindings that map both dialog factory interfaces to their classes. With no scope set,
 * each resolution creates a new factory with its own constructor dependencies.
 */
using Dorrilia.Integrations.Authentication.UI.Classes;
using Dorrilia.Integrations.Authentication.UI.Interfaces;
using Ninject.Modules;

namespace Dorrilia.Integrations.Authentication.UI
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Bind<IUniversalLoginDialogViewModelFactory>()
                .To<UniversalLoginDialogViewModelFactory>();
            Bind<IUniversalLogoutDialogViewModelFactory>()
                .To<UniversalLogoutDialogViewModelFactory>();
        }
    }
}
