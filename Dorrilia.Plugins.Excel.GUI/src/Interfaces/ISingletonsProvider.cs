/*
 * Hands out shared instances: the ribbon adapter, the bootstrapper and the updates controller,
 * plus a UI scheduler and a message queue.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using System;
using System.Reactive.Concurrency;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISingletonsProvider
    {
        /// <summary>
        /// Obsolete with a message only, so callers still compile but get a warning at each use.
        /// </summary>
        [Obsolete("only used for legacy code")]
        IScheduler UiScheduler { get; }

        [Obsolete("only used for legacy code")]
        IReactiveMessageQueue MessageQueue { get; }

        IRibbonAdapter RibbonAdapter { get; }

        IBootstrapper Bootstrapper { get; }

        IUpdatesController UpdatesController { get; }
    }
}
