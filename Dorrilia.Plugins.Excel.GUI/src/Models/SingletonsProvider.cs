/*
 * Holds the shared UI scheduler, message queue, ribbon adapter, bootstrapper and updates
 * controller. It exposes one static instance through a property that accepts a non-null value
 * once. Construction also publishes the message queue to MessageQueueSingleton.
 */
using System;
using System.Reactive.Concurrency;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class SingletonsProvider : ISingletonsProvider
    {
        private static ISingletonsProvider _instance;

        public SingletonsProvider(IScheduler uiScheduler, IReactiveMessageQueue messageQueue,
            IRibbonAdapter ribbonAdapter, IBootstrapper bootstrapper,
            IUpdatesController updatesController)
        {
            UiScheduler = uiScheduler;
            MessageQueue = messageQueue;
            // Runs on every construction, even if the object is not assigned to Instance, and
            // replaces whatever queue was set before.
            MessageQueueSingleton.Queue = messageQueue;
            RibbonAdapter = ribbonAdapter;
            Bootstrapper = bootstrapper;
            UpdatesController = updatesController;
        }

        public static ISingletonsProvider Instance
        {
            get => _instance;
            set
            {
                // Only a non-null current value blocks assignment, so assigning null first leaves
                // Instance unset and a later real value is still accepted. Reads before any
                // assignment return null.
                if (_instance != null)
                {
                    throw new Exception("Cannot Initialize twice");
                }

                _instance = value;
            }
        }
        
        public IScheduler UiScheduler { get; }
        public IReactiveMessageQueue MessageQueue { get; }
        public IRibbonAdapter RibbonAdapter { get; }
        public IBootstrapper Bootstrapper { get; }
        public IUpdatesController UpdatesController { get; }
    }
}
