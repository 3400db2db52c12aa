/*
 * Mirrors the application proxy's workbook cache into a bindable collection, tracks a keyed set of
 * disabled workbooks and republishes the active workbook and an "any workbook open" flag as
 * behaviour subjects. Disable and enable requests arrive as queue messages, and workbook-open
 * events go back onto the same queue. Every lookup by name goes through the application proxy's
 * cache. A workbook must therefore be in that cache before it can be disabled, enabled or mapped
 * to a window id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Messages;
using DynamicData;
using DynamicData.Binding;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class WorkbookProxyRepository : IWorkbookProxyRepository, IWorkbookTracker
    {
        private readonly IExcelApplicationProxy _excelApplicationProxy;
        private readonly IWindowTracker _windowTracker;
        /// <summary>
        /// Starts at false, so a subscriber gets a value at once and sees false until the first
        /// collection change.
        /// </summary>
        private readonly System.Reactive.Subjects.BehaviorSubject<bool> _isWorkbookAvailableStream = new System.Reactive.Subjects.BehaviorSubject<bool>(false);
        /// <summary>
        /// Starts at null, and GetCurrentWorkbookProxy reads Value, so it returns null until the
        /// application proxy reports an active workbook.
        /// </summary>
        private readonly System.Reactive.Subjects.BehaviorSubject<IWorkbookProxy> _activeWorkbookProxyStream = new System.Reactive.Subjects.BehaviorSubject<IWorkbookProxy>(null);
        /// <summary>
        /// Keyed by workbook Name, so disabling the same workbook twice updates one entry instead
        /// of adding a duplicate, and enabling removes it by that name.
        /// </summary>
        private readonly SourceCache<IWorkbookProxy, string> _disabledWorkbooks = new SourceCache<IWorkbookProxy, string>(w => w.Name);

        public IObservableCollection<IWorkbookProxy> DisabledWorkbooks { get; } = new ObservableCollectionExtended<IWorkbookProxy>();
        public IObservableCollection<IWorkbookProxy> WorkbookProxies { get; } = new ObservableCollectionExtended<IWorkbookProxy>();

        public WorkbookProxyRepository(IExcelApplicationProxy excelApplicationProxy, IWindowTracker windowTracker, IReactiveMessageQueue reactiveMessageQueue)
        {
            _excelApplicationProxy = excelApplicationProxy;
            _windowTracker = windowTracker;

            // Keeps WorkbookProxies in step with the application proxy's cache, keyed by workbook
            // name.
            GetWorkbookProxyCollectionChangesStream()
               .Bind(WorkbookProxies)
               .Subscribe();

            _disabledWorkbooks.Connect()
                .Bind(DisabledWorkbooks)
                .Subscribe();

            // Publishing runs in a thread-pool task, so the open stream's thread does not wait on
            // queue subscribers. Messages for workbooks opened close together may arrive in any
            // order.
            _excelApplicationProxy.OpenedWorkbookProxyStream.Subscribe(o => Task.Run(() => reactiveMessageQueue.Publish(new OnWorkbookOpenedMessage(o))));

            // Recomputed on every collection change, both add and remove. It is published on the
            // changing thread, so values arrive in the order of the changes.
            WorkbookProxies.CollectionChanged += (sender, args) => _isWorkbookAvailableStream.OnNext(WorkbookProxies.Any());

            _excelApplicationProxy.ActiveWorkbookProxyStream.Subscribe(OnActiveWorkbookChanged);

            // A name not found in the application proxy's cache is ignored, so only open workbooks
            // can enter the disabled set.
            reactiveMessageQueue.MessageStream<DisableAddInMessage>()
                .Subscribe(m =>
                    {
                        if (TryGetWorkbookProxy(m.WorkbookName, out var workbookToDisable))
                        {
                            _disabledWorkbooks.Edit(o => o.AddOrUpdate(workbookToDisable));
                        }
                    });

            // Removes by name only while the workbook is still in the application proxy's cache.
            // RemoveKey for a name that is not in the disabled set changes nothing.
            reactiveMessageQueue.MessageStream<EnableAddInMessage>()
                .Subscribe(m =>
                    {
                        if (TryGetWorkbookProxy(m.WorkbookName, out _))
                        {
                            _disabledWorkbooks.Edit(o => o.RemoveKey(m.WorkbookName));
                        }
                    });
        }

        private void OnActiveWorkbookChanged(IWorkbookProxy w) => _activeWorkbookProxyStream.OnNext(w);


        public IObservable<IChangeSet<IWorkbookProxy, string>> GetWorkbookProxyCollectionChangesStream()
        {
            return _excelApplicationProxy.WorkbookProxiesCache.Connect();
        }

        public IObservable<IWorkbookProxy> ActiveWorkbookProxyStream => _activeWorkbookProxyStream;
        public IObservable<bool> IsWorkbookAvailableStream => _isWorkbookAvailableStream;

        /// <summary>
        /// Returns the id of the first window handle that the tracker knows. It gives false when
        /// the workbook is unknown, the name is null or empty, or none of its handles are tracked.
        /// </summary>
        public bool TryGetWindowId(string workBookName, out Guid windowId)
        {
            if(TryGetWorkbookProxy(workBookName, out var workbookProxy))
            {
                // The first window handle known to the tracker gives the window id.
                foreach (var windowHandle in workbookProxy.WindowHandles)
                {
                    if (_windowTracker.TryGetWindowId(windowHandle, out windowId))
                    {
                        return true;
                    }
                }
            }

            // new Guid() is Guid.Empty, which is the out value on every failed path.
            windowId = new Guid();
            return false;
        }

        public IWorkbookProxy GetCurrentWorkbookProxy()
        {
            return _activeWorkbookProxyStream.Value;
        }

        /// <summary>
        /// A null or empty name returns false without touching the cache. Other names use an exact
        /// key lookup.
        /// </summary>
        public bool TryGetWorkbookProxy(string workbookName, out IWorkbookProxy workbookProxy)
        {
            if (!string.IsNullOrEmpty(workbookName))
            {
                return _excelApplicationProxy.WorkbookProxiesCache.TryGetByKey(workbookName, out workbookProxy);
            }

            workbookProxy = null;
            return false;
        }
    }
}
