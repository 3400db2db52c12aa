/*
 * Registers the logging bindings with Ninject. The non-generic proxy comes from a factory that
 * picks the logger type from the request, and the generic proxy takes it from its type argument.
 * All bindings are transient, so each proxy gets its own process log generator.
 */
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;

namespace Dorrilia.Plugins.Logging.LoggingProxy.Ninject
{
    using System;
    using System.Linq;
    using global::Ninject;
    using global::Ninject.Modules;
    using global::Ninject.Activation;

    public class LoggingProxyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILoggingProxy, Interfaces.ILoggingProxy>()
              .ToMethod(p => new Classes.LoggingProxy(Kernel.Get<IProcessLogGenerator>(), GetParentType(p)))
              .InTransientScope();

            Bind(typeof(ILoggingProxy<>))
                .To(typeof(Classes.LoggingProxy<>))
                .InTransientScope();

            Bind<IProcessLogGenerator>()
                .To<ProcessLogGenerator>()
                .InTransientScope();
        }

        private Type GetParentType(IContext context)
        {
            if (context.Parameters.Count > 0)
            {
                // When any parameters are passed, one named callingType must exist; Single throws
                // if none or several match.
                return (Type)context.Parameters.Single(x => x.Name == "callingType").GetValue(context, null);
            }

            // When injected, the logger is named after the class that declares the target.
            if (context.Request.Target != null)
            {
                return context.Request.Target.Member.DeclaringType;
            }

            return context.Request.Service.ReflectedType == null
            ? context.Request.Service.UnderlyingSystemType
              : context.Request.Service.ReflectedType;
        }
    }
}
