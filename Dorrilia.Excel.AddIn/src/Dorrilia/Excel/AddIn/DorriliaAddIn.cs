/*
 * Hosts an Excel-DNA add-in whose ribbon callbacks are answered by a shared ribbon adapter, looked
 * up by control Id. ExcelAddIn starts the application by building and initialising a Bootstrapper
 * on the dispatcher of the thread that loads the add-in. Ribbon gets its collaborators from
 * SingletonsProvider and listens for RefreshRibbonMessage. A burst of those messages leads to one
 * ribbon invalidation, so Excel then asks the getters again. Each getter falls back to a default
 * value when the adapter is missing or has no answer. On shutdown, pending updates are handled
 * before the subscription and the bootstrapper are torn down.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Extensibility;
using ReactiveUI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;
using IRibbonControl = ExcelDna.Integration.CustomUI.IRibbonControl;

namespace Dorrilia.Excel.AddIn
{
    [ExcludeFromCodeCoverage]
    public class ExcelAddIn : IExcelAddIn
    {
        public ExcelAddIn()
        {
            var basePath = AppDomain.CurrentDomain.BaseDirectory;

            // Dispatcher.CurrentDispatcher gives the dispatcher of the thread running this
            // constructor, and WPF creates one if that thread has none yet.
            var bootstrapper = new Bootstrapper(Dispatcher.CurrentDispatcher);
            bootstrapper.Initialise();
        }

        ~ExcelAddIn()
        {
        }

        public void AutoOpen()
        {
        }

        public void AutoClose()
        {
        }
    }

    [ProgId("4eab4254-ae44-4b2a-a6ab-1abdd6536afb")]
    [ComVisible(true)]
    public class Ribbon : ExcelRibbon
    {
        private readonly IReactiveMessageQueue _reactiveMessageQueue;
        private readonly ILoggingProxy _loggingProxy;
        private readonly IBootstrapper _bootstrapper;
        private readonly IRibbonAdapter _ribbonAdapter;
        /// <summary>
        /// Holds the refresh-message subscription so that OnBeginShutdown can dispose it.
        /// </summary>
        private IDisposable _refreshDisposable;
        /// <summary>
        /// Stays null until Ribbon_Load runs, so refresh messages that arrive earlier invalidate
        /// nothing.
        /// </summary>
        private IRibbonUI _ribbonUi;
        /// <summary>
        /// Caches the display scale factor after the first read of ScreenDpi.
        /// </summary>
        private double? _screenDpi;
        private readonly IUpdatesController _updatesController;
        /// <summary>
        /// Gates invalidation: it is true from OnConnection until after the base OnDisconnection
        /// has run.
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// This parameterless constructor chains into the internal one with the shared singletons
        /// and a logger for this type. Only this path subscribes to refresh messages and logs
        /// startup.
        /// </summary>
        public Ribbon() : this(
            SingletonsProvider.Instance.RibbonAdapter,
            SingletonsProvider.Instance.Bootstrapper,
            SingletonsProvider.Instance.MessageQueue,
            new LoggingFactory<Ribbon>().Create(),
            SingletonsProvider.Instance.UpdatesController)
        {
            _loggingProxy.Info("Add-in ribbon initialization started", false);

            // Throttle emits a message only after 150 ms with no newer one. For example, messages
            // at 0, 50 and 100 ms produce a single invalidation at about 250 ms. ObserveOn then
            // runs that invalidation on the main thread.
            _refreshDisposable = _reactiveMessageQueue.MessageStream<RefreshRibbonMessage>()
                .Throttle(TimeSpan.FromMilliseconds(150))
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(o =>
                {
                    // Messages that arrive while the ribbon is disconnected are dropped, not
                    // queued for later.
                    if (!_isConnected)
                    {
                        return;
                    }
                    // Any exception from Invalidate is swallowed here, so it does not escape into
                    // the scheduler.
                    try
                    {
                        _ribbonUi?.Invalidate();
                    }
                    catch
                    {
                        // ignored
                    }
                });

            // Reading ScreenDpi here measures the scale and caches it before the first image
            // request.
            _loggingProxy.Info(string.Format("Display - Screen DPI:{0}", ScreenDpi), false);
            _loggingProxy.Info("Add-in ribbon initialization finished", false);
        }

        /// <summary>
        /// Only stores its dependencies. An instance built through this constructor alone has no
        /// refresh subscription, and the null-conditional dispose at shutdown allows for that.
        /// </summary>
        internal Ribbon(IRibbonAdapter ribbonAdapter, IBootstrapper bootstrapper,
            IReactiveMessageQueue reactiveMessageQueue, ILoggingProxy loggingProxy,
            IUpdatesController updatesController)
        {
            _ribbonAdapter = ribbonAdapter;
            _bootstrapper = bootstrapper;
            _reactiveMessageQueue = reactiveMessageQueue;
            _loggingProxy = loggingProxy;
            _updatesController = updatesController;
        }

        public override void OnConnection(object application, ext_ConnectMode connectMode, object addInInst,
            ref Array custom)
        {
            _isConnected = true;
            base.OnConnection(application, connectMode, addInInst, ref custom);
        }

        public override void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
        {
            base.OnDisconnection(removeMode, ref custom);
            _isConnected = false;
        }

        /// <summary>
        /// Returns a scale factor, not dots per inch. M11 is the number of device pixels per WPF
        /// unit, so it is 1.0 at 96 DPI and 1.5 at 144 DPI. It is measured once through a temporary
        /// HwndSource, which the using block disposes.
        /// </summary>
        public double ScreenDpi
        {
            get
            {
                if (_screenDpi != null)
                {
                    return (double) _screenDpi;
                }
                using (var source = new HwndSource(new HwndSourceParameters()))
                {
                    _screenDpi = source.CompositionTarget.TransformToDevice.M11;
                }

                return (double) _screenDpi;
            }
        }

        public void Ribbon_Load(IRibbonUI ribbonUi)
        {
            _ribbonUi = ribbonUi;
        }

        public string GetLabel(IRibbonControl control)
        {
            // With no adapter or no label for the Id, the text is built from the Id: control
            // "Save" gets "Label Save". The two tip getters below follow the same rule.
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetLabel(control.Id, out var label) ?
                GetDefaultValue("Label " + control.Id) :
                label;
        }

        public string GetSuperTip(IRibbonControl control)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetSuperTip(control.Id, out var superTip) ?
                GetDefaultValue("SuperTip " + control.Id) :
                superTip;
        }

        public string GetScreenTip(IRibbonControl control)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetScreenTip(control.Id, out var screenTip) ?
                GetDefaultValue("ScreenTip " + control.Id) :
                screenTip;
        }

        /// <summary>
        /// Picks the icon size from the scale factor: up to 1 gives 32, up to 1.5 gives 48, up to 2
        /// gives 64, and anything above gives 128. At 1.25 the 48 icon is used, and at 2.5 the 128
        /// icon. Each size falls back to the Help icon of that same size.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            var controlId = control.Id;
            if (ScreenDpi <= 1)
            {
                return GetImage32(controlId);
            }

            if (ScreenDpi <= 1.5)
            {
                return GetImage48(controlId);
            }

            return ScreenDpi <= 2 ? GetImage64(controlId) : GetImage128(controlId);
        }

        private Bitmap GetImage128(string controlId)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetImage128(controlId, out var image128) ?
                GetDefaultValue(RibbonIcons.Help_128) :
                image128;
        }

        private Bitmap GetImage64(string controlId)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetImage64(controlId, out var image64) ?
                GetDefaultValue(RibbonIcons.Help_64) :
                image64;
        }

        private Bitmap GetImage48(string controlId)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetImage48(controlId, out var image48) ?
                GetDefaultValue(RibbonIcons.Help_48) :
                image48;
        }

        private Bitmap GetImage32(string controlId)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetImage32(controlId, out var image32) ?
                GetDefaultValue(RibbonIcons.Help_32) :
                image32;
        }

        private Bitmap GetImage16(string controlId)
        {
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetImage16(controlId, out var image16) ?
                GetDefaultValue(RibbonIcons.Help_16) :
                image16;
        }

        public bool GetEnabled(IRibbonControl control)
        {
            // The fallback false leaves an unknown control disabled.
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetEnabled(control.Id, out var isEnable) ?
                GetDefaultValue(false) :
                isEnable;
        }

        public bool GetVisibility(IRibbonControl control)
        {
            // The fallback false leaves an unknown control hidden.
            return _ribbonAdapter == null || !_ribbonAdapter.TryGetVisibility(control.Id, out var isVisible) ?
                GetDefaultValue(false) :
                isVisible;
        }

        public bool GetPressed(IRibbonControl control)
        {
            // Reports pressed only when the adapter exists, knows the Id and returns true.
            return _ribbonAdapter != null && _ribbonAdapter.TryGetPressed(control.Id, out var pressed) && pressed;
        }

        public void OnAction(IRibbonControl control)
        {
            // The adapter acts on the control Id. A failed attempt is only logged as a warning.
            if (!_ribbonAdapter.TryOnAction(control.Id))
            {
                _loggingProxy.Warn("Ribbon: OnChecked - TryOnAction failed");
            }
        }

        public void OnChecked(IRibbonControl control, bool pressed)
        {
            // The pressed argument is not forwarded, so the adapter handles a checkbox toggle the
            // same way as a button click.
            if (!_ribbonAdapter.TryOnAction(control.Id))
            {
                _loggingProxy.Warn("Ribbon: OnChecked - TryOnAction failed");
            }
        }

        /// <summary>
        /// Returns its argument unchanged, which routes every fallback through one
        /// overridable-by-subclass-free protected point.
        /// </summary>
        protected TReturn GetDefaultValue<TReturn>(TReturn defaultValue)
        {
            return defaultValue;
        }

        public override void OnBeginShutdown(ref Array custom)
        {
            _loggingProxy.Info("Add-in shutdown started", false);
            // Updates are handled first, while the message queue and bootstrapper are still
            // running. The refresh subscription is then disposed so that no invalidation fires
            // during teardown.
            _updatesController.HandleUpdates();
            _refreshDisposable?.Dispose();

            _bootstrapper.BeginShutdown();

            // The base shutdown runs only after the bootstrapper has begun its shutdown.
            base.OnBeginShutdown(ref custom);
            _loggingProxy.Info("Final message before shutdown \n============================================================================================", false);
        }
    }
}
