/*
 * Registers the shared integration services with the Ninject kernel. The encryptor and compressor
 * use Ninject's default transient scope, so each resolution builds a new instance, while the
 * version checker and version controller are singletons shared by every consumer of the kernel.
 */
using System.Reflection;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Business.Compression;
using Dorrilia.Spreadsheet.Interfaces;

using Ninject.Modules;
using IEncryptor = Dorrilia.Integrations.Common.Interfaces.IEncryptor;

namespace Dorrilia.Integrations.Common.Ninject
{
    public class IntegrationsCommonModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IEncryptor>().To<Encryptor>();
            Bind<ICompressor>().To<Compressor>();

            Bind<IApplicationVersionChecker>().To<ApplicationVersionChecker>().InSingletonScope();
            // The version passed in is that of the assembly containing this module. It is matched
            // to the constructor parameter by the name currentApplicationVersion, so renaming that
            // parameter breaks resolution.
            Bind<IApplicationVersionController>()
                   .To<ApplicationVersionController>()
                   .InSingletonScope()
                   .WithConstructorArgument("currentApplicationVersion", Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}
