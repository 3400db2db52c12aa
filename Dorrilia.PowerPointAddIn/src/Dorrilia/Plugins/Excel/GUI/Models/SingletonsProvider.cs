/*
 * Bundles the UI scheduler, reactive message queue and bootstrapper into one object reached
 * through a static Instance that can be set only once. Constructing it also copies the queue into
 * MessageQueueSingleton, so code that reads that static queue needs this constructor to have run
 * first.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.PPTX.BindingModels.Interfaces;
using System;
using System.Reactive.Concurrency;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class SingletonsProvider : ISingletonsProvider
    {
        public SingletonsProvider(IScheduler uiScheduler, 
            IReactiveMessageQueue messageQueue, 
            Plugins.PPTX.BindingModels.Interfaces.IBootstrapper bootstrapper)
        {
            UiScheduler = uiScheduler;
            MessageQueue = messageQueue;
            Business.Models.MessageQueueSingleton.Queue = messageQueue;
            Bootstrapper = bootstrapper;
        }

        private static ISingletonsProvider _instance;

        public static ISingletonsProvider Instance
        {
            get => _instance;

            set
            {
                // Any second non-null assignment throws, even of the same object; assigning null
                // while unset leaves it unset, so a later set still succeeds.
                if (_instance != null)
                {
                    throw new Exception("Cannot Initialize twice");
                }

                _instance = value;
            }
        }

        public IScheduler UiScheduler { get; }

        public IReactiveMessageQueue MessageQueue { get; }

        public Plugins.PPTX.BindingModels.Interfaces.IBootstrapper Bootstrapper { get; }
    }
}
