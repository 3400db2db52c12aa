/*
 * Registers a Ninject binding so every IReactiveMessageQueue request in a kernel resolves to one
 * shared ReactiveMessageQueue instance.
 */
using System.Reactive.Concurrency;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Messaging;
using Ninject.Modules;

namespace Dorrilia.CoreLib
{
    public class CoreLibModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IReactiveMessageQueue>().To<ReactiveMessageQueue>().InSingletonScope();
        }
    }
}
