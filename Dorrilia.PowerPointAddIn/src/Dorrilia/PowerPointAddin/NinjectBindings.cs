/*
 * Registers the add-in's Ninject bindings as singletons, so every request for a listed interface
 * gets the same shared instance: one ApplicationViewModel, one Subject<User>, and one
 * LimitsValueProvider.
 */
using System;
using System.Reactive.Subjects;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.Addin.Interfaces.Providers;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Ninject.Extensions.Factory;
using Ninject.Modules;
using ISessionManager = Dorrilia.Authentication.Interfaces.ISessionManager;

namespace Dorrilia.PowerPointAddIn
{
    public class NinjectBindings : NinjectModule
    {
        public override void Load()
        {
            // The same ApplicationViewModel instance answers requests for both
            // ApplicationViewModel and ISessionManager.
            Bind<ApplicationViewModel, ISessionManager>().To<ApplicationViewModel>().InSingletonScope();
            // Binding both interfaces to one singleton means code that pushes a User into the
            // subject and code that only observes it use a single stream.
            Bind<ISubject<User>, IObservable<User>>().To<Subject<User>>().InSingletonScope();
            Bind(typeof(IFeedbackUriProvider),
                         typeof(IHelpUriProvider),
                         typeof(IObsazaUriProvider),
                         typeof(IEmailSupportAddressProvider),
                         typeof(IExcelLimitsProvider),
                         typeof(IPptxLimitsProvider),
                         typeof(IBaseUriProvider),
                         typeof(ILatestVersionInfoProvider))
                .To<LimitsValueProvider>()
                .InSingletonScope();

        }
    }
}
