/*
 * Interface that hands the GUI shared services: a UI scheduler and a reactive message queue, both
 * marked obsolete for legacy code, and the add-in's bootstrapper.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.PPTX.BindingModels.Interfaces;
using System.Reactive.Concurrency;
using System;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISingletonsProvider
    {
        [Obsolete("only used for legacy code")]
        IScheduler UiScheduler { get; }

        [Obsolete("only used for legacy code")]
        IReactiveMessageQueue MessageQueue { get; }

        Plugins.PPTX.BindingModels.Interfaces.IBootstrapper Bootstrapper { get; }
    }
}
