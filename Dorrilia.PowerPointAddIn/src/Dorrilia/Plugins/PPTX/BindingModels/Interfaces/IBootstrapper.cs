/*
 * Bootstrapper contract: initialise the add-in, begin its shutdown, and supply its application
 * settings, application view model and Ninject kernel.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.PowerPointAddIn;
using Ninject;

namespace Dorrilia.Plugins.PPTX.BindingModels.Interfaces
{
    public interface IBootstrapper
    {
        void Initialise();
        void BeginShutdown();
        IApplicationSettings GetApplicationSettings();
        ApplicationViewModel GetApplicationViewModel();
        StandardKernel GetKernel();
    }
}
