/*
 * Base for task pane factories driven by the reactive message queue. The constructor subscribes to
 * create, show, hide and close messages and moves each handler onto the given scheduler. Panes are
 * tracked in a concurrent dictionary keyed by control Guid; derived classes must fill it in
 * CreateTaskPane and empty it in CloseTaskPane, because show, hide, visibility queries and the
 * create-or-show check consult only the dictionary. Each show or hide pushes onto
 * VisibilityChanged, which republishes the change as a ControlVisibilityChangedMessage.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Models.BaseClasses
{
    public abstract class TaskPaneFactoryBase : ITaskPaneFactory
    {
        protected readonly IReactiveMessageQueue MessageQueue;
        protected readonly IScheduler Scheduler;
        public abstract void CreateTaskPane<TUserControl>(string title, Guid controlGuid, Guid windowGuid, Func<TUserControl> controlFactory, Action<ITaskPaneProxy> taskPaneInitializer = null)
            where TUserControl : IDockableControl;
        public abstract void CloseTaskPane(Guid key);
        /// <summary>
        /// Keyed by control Guid. The base class only reads this dictionary, so a pane that is
        /// never added cannot be shown, hidden or queried.
        /// </summary>
        public readonly ConcurrentDictionary<Guid, ITaskPaneProxy> Panes = new ConcurrentDictionary<Guid, ITaskPaneProxy>();

        protected TaskPaneFactoryBase(IReactiveMessageQueue messageQueue, IScheduler scheduler)
        {
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            Scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));

            // The seed (Guid.Empty, false) is delivered as soon as the subscription below is made,
            // so one ControlVisibilityChangedMessage for Guid.Empty is published during
            // construction.
            VisibilityChanged = new BehaviorSubject<(Guid, bool)>((Guid.Empty, false));
            VisibilityChanged
                .Subscribe(m => MessageQueue.Publish(new ControlVisibilityChangedMessage(m.Item1, m.Item2)));

            MessageQueue.MessageStream<CreateTaskPaneMessage>()
                        .ObserveOn(Scheduler)
                        .Subscribe(m =>
                                   {
                                       // A repeated create request for a known ControlGuid only
                                       // shows the existing pane, so its title, builder and
                                       // initializer are ignored.
                                       if (!Panes.ContainsKey(m.ControlGuid))
                                           CreateTaskPane(m.Title, m.ControlGuid, m.WindowGuid, m.ControlBuilderFunc, m.TaskPaneInitializer);
                                       else
                                           ShowTaskPane(m.ControlGuid);
                                   });

            MessageQueue
                .MessageStream<ShowCustomTaskPaneMessage>()
                .ObserveOn(scheduler)
                .Subscribe(m => ShowTaskPane(m.Guid));

            MessageQueue
                .MessageStream<HideCustomTaskPaneMessage>()
                .ObserveOn(scheduler)
                .Subscribe(m => HideTaskPane(m.Guid));

            MessageQueue
                .MessageStream<CloseCustomTaskPaneMessage>()
                .ObserveOn(scheduler)
                .Subscribe(m => CloseTaskPane(m.Guid));
        }
        
        /// <summary>
        /// Unknown keys are ignored and raise no visibility event.
        /// </summary>
        public virtual void ShowTaskPane(Guid key)
        {
            if (Panes.TryGetValue(key, out ITaskPaneProxy control))
            {
                control.IsVisible = true;

                VisibilityChanged.OnNext((key, true));
            }
        }

        public virtual void HideTaskPane(Guid key)
        {
            if (Panes.TryGetValue(key, out ITaskPaneProxy control))
            {
                control.IsVisible = false;

                VisibilityChanged.OnNext((key, false));
            }
        }

        /// <summary>
        /// Returns null when the key is unknown; otherwise returns the proxy's current IsVisible.
        /// </summary>
        public bool? GetTaskPaneVisibility(Guid key)
        {
            if (Panes.TryGetValue(key, out ITaskPaneProxy control)) return control.IsVisible;
            return default;
        }

        public ISubject<(Guid, bool)> VisibilityChanged { get; }
    }
}
