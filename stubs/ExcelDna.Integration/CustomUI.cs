// Stand-in for ExcelDna.Integration's COM add-in and ribbon side (ExcelRibbon, IRibbonUI, IRibbonControl),
// custom task panes (CustomTaskPaneFactory / CustomTaskPane) and the Extensibility enums.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ExcelDna.Integration.Extensibility
{
    public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }

    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }
}

namespace ExcelDna.Integration.Rtd
{
    /// <summary>Base of real-time-data servers (only its namespace is imported by the add-in).</summary>
    public abstract class ExcelRtdServer { }
}

namespace ExcelDna.Integration.CustomUI
{
    using ExcelDna.Integration.Extensibility;

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>The ribbon the host hands to the onLoad callback; it records the invalidations asked for.</summary>
    public class RibbonUI : IRibbonUI
    {
        private int _invalidateCount;
        public int InvalidateCount => _invalidateCount;
        public ConcurrentQueue<string> InvalidatedControls { get; } = new ConcurrentQueue<string>();
        public void Invalidate() => Interlocked.Increment(ref _invalidateCount);
        public void InvalidateControl(string ControlID) => InvalidatedControls.Enqueue(ControlID);
    }

    /// <summary>The control the host passes to ribbon callbacks.</summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, string tag = null, object context = null) { Id = id; Tag = tag; Context = context; }
        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }

    public abstract class ExcelComAddIn
    {
        public virtual void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom) { }
        public virtual void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom) { }
        public virtual void OnAddInsUpdate(ref Array custom) { }
        public virtual void OnStartupComplete(ref Array custom) { }
        public virtual void OnBeginShutdown(ref Array custom) { }
    }

    public class ExcelRibbon : ExcelComAddIn
    {
        /// <summary>The ribbon XML: the customUI element inside &lt;CustomUI&gt; of the add-in's .dna file (next to XllPath), or null.</summary>
        public virtual string GetCustomUI(string RibbonID)
        {
            var dna = Path.ChangeExtension(ExcelDnaUtil.XllPath, ".dna");
            if (!File.Exists(dna)) return null;
            return XDocument.Load(dna).Descendants().FirstOrDefault(e => e.Name.LocalName == "CustomUI")?.Elements().FirstOrDefault()?.ToString();
        }
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public delegate void CustomTaskPaneEvents_VisibleStateChangeEventHandler(CustomTaskPane CustomTaskPaneInst);
    public delegate void CustomTaskPaneEvents_DockPositionStateChangeEventHandler(CustomTaskPane CustomTaskPaneInst);

    /// <summary>A task pane: changing Visible / DockPosition raises the matching event, as Excel does.</summary>
    public class CustomTaskPane
    {
        private bool _visible;
        private MsoCTPDockPosition _dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

        internal CustomTaskPane(object contentControl, string title, object window)
        {
            ContentControl = contentControl;
            Title = title;
            Window = window;
        }

        public event CustomTaskPaneEvents_VisibleStateChangeEventHandler VisibleStateChange;
        public event CustomTaskPaneEvents_DockPositionStateChangeEventHandler DockPositionStateChange;

        public object ContentControl { get; }
        public string Title { get; }
        public object Window { get; }
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 200;
        public bool IsDeleted { get; private set; }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                VisibleStateChange?.Invoke(this);
            }
        }

        public MsoCTPDockPosition DockPosition
        {
            get => _dockPosition;
            set
            {
                if (_dockPosition == value) return;
                _dockPosition = value;
                DockPositionStateChange?.Invoke(this);
            }
        }

        public void Delete()
        {
            IsDeleted = true;
            (ContentControl as IDisposable)?.Dispose();
        }
    }

    public static class CustomTaskPaneFactory
    {
        /// <summary>Creates the pane's content from the control type (as Excel does) for the given window (null: the active one).</summary>
        public static CustomTaskPane CreateCustomTaskPane(Type userControlType, string title, object parent = null)
            => new CustomTaskPane(Activator.CreateInstance(userControlType), title, parent);

        public static CustomTaskPane CreateCustomTaskPane(object userControl, string title, object parent = null)
            => new CustomTaskPane(userControl, title, parent);
    }
}
