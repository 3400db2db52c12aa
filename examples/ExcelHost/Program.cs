// Example host: does what ExcelDna does when Excel loads the add-in (create the IExcelAddIn, AutoOpen, load the
// ExcelRibbon as a COM add-in: OnConnection, GetCustomUI, onLoad) against the in-memory Excel stand-in, then reads
// typed lines and calls the ribbon callbacks named in the ribbon XML, as Excel would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Dorrilia.Excel.AddIn;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Extensibility;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// All state is static and is used only on the dispatcher thread, except Ready, which hands
    /// turns back and forth between the reader thread and the dispatcher.
    /// </summary>
    public static class Program
    {
        private static ApplicationClass _excel;
        private static ExcelAddIn _addIn;
        private static Ribbon _ribbon;
        /// <summary>
        /// This single RibbonUI is handed to the ribbon's onLoad callback, and its InvalidateCount
        /// is printed after each state dump.
        /// </summary>
        private static readonly RibbonUI RibbonUi = new RibbonUI();
        private static List<XElement> _controls = new List<XElement>();
        /// <summary>
        /// Holds the last printed state line for each control id, so that PrintStates(true) can
        /// print only the controls whose line changed.
        /// </summary>
        private static Dictionary<string, string> _states = new Dictionary<string, string>();
        private static DispatcherTimer _macroTimer;
        /// <summary>
        /// Starts unset, so the reader waits until Start has printed the first states, and it waits
        /// again after each command; this way commands never overlap.
        /// </summary>
        private static readonly AutoResetEvent Ready = new AutoResetEvent(false);

        [STAThread]
        public static void Main()
        {
            // Patching runs first, before Start or any add-in code can reach the Delegate-first
            // BeginInvoke overloads.
            MonoDispatcher.Install();
            var dispatcher = Dispatcher.CurrentDispatcher;
            // Exceptions that escape dispatcher work are printed and marked handled, so one
            // failing callback does not end Dispatcher.Run.
            dispatcher.UnhandledException += (s, e) => { Console.WriteLine("! " + e.Exception.GetBaseException().Message); e.Handled = true; };
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Start));
            // Excel runs queued macros on its main thread when it is idle.
            ExcelAsyncUtil.HostRunsMacros = true;
            // Every 50 ms at Background priority, that is after higher-priority dispatcher work,
            // this timer drains the macros queued through ExcelAsyncUtil.
            _macroTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Background, (s, e) => ExcelAsyncUtil.RunQueuedMacros(), dispatcher);
            _macroTimer.Start();
            // Typed lines are read on another thread and run on Excel's main thread, one at a time (Mono's
            // Dispatcher.Invoke from another thread does not return, so the reader waits for the printed states).
            new Thread(() =>
            {
                string line;
                // Each read waits for Ready; the loop ends on end of input or on quit and then
                // queues Quit, so typing quit never reaches Run.
                while (Ready.WaitOne() && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var typed = line.Trim();
                    // An empty line runs nothing, so the reader signals Ready itself instead of
                    // waiting for After.
                    if (typed.Length == 0) Ready.Set();
                    else dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Run(typed)));
                }
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Quit));
            }) { IsBackground = true }.Start();
            // Blocks the STA main thread until Quit calls InvokeShutdown.
            Dispatcher.Run();
        }

        private static void Start()
        {
            try { StartAddIn(); }
            catch (Exception e) { Console.WriteLine("! start failed: " + e.GetBaseException()); }
            // States are printed even when start failed, so After always releases the reader.
            After(() => PrintStates(false));
        }

        private static void StartAddIn()
        {
            _excel = new ApplicationClass();
            // The ExcelDna statics are set before ExcelAddIn is created, so AutoOpen runs with the
            // application and the .xll path already in place.
            ExcelDnaUtil.Application = _excel;
            ExcelDnaUtil.XllPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dorrilia-AddIn.xll");
            // Gives the add-in one open workbook to start with.
            _excel.Workbooks.Add();
            try
            {
                _addIn = new ExcelAddIn();
                _addIn.AutoOpen();
            }
            catch (Exception e)
            {
                // As ExcelDna does, a failing add-in class is logged and the ribbon is loaded all the same.
                Console.WriteLine("! add-in start failed: " + e.GetBaseException().Message);
            }
            var singletons = Dorrilia.Plugins.Excel.GUI.Models.SingletonsProvider.Instance;
            // Instance is null when the kernel was not built; the ribbon is loaded in either case.
            Console.WriteLine(singletons == null ? "Kernel not built" : $"Kernel built: {singletons.RibbonAdapter.GetControls().Count} ribbon controls registered");
            _ribbon = new Ribbon();
            // OnConnection takes its custom array by ref, so a local array is needed.
            Array custom = new object[0];
            _ribbon.OnConnection(_excel, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            var xml = _ribbon.GetCustomUI("Microsoft.Excel.Workbook");
            Console.WriteLine(xml);
            var customUi = XElement.Parse(xml);
            Call((string)customUi.Attribute("onLoad"), RibbonUi);
            // Only elements with an id can be addressed by typed commands and by PrintStates.
            _controls = customUi.Descendants().Where(e => e.Attribute("id") != null).ToList();
        }

        private static void Run(string line)
        {
            // Splits into at most three parts, so the rest of the line stays whole: in "set A1
            // hello world" the value is "hello world".
            var parts = line.Split(new[] { ' ' }, 3);
            try
            {
                switch (parts[0])
                {
                    case "open": _excel.Workbooks.Open(parts[1]); Console.WriteLine("opened " + parts[1]); break;
                    // Set with no value writes an empty string, because "" is neither a formula
                    // nor a number.
                    case "set": Set(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                    case "show": Show(); break;
                    default:
                        // Any other word is taken as a control id, and the control must name an
                        // onAction callback to be run.
                        var control = _controls.FirstOrDefault(c => (string)c.Attribute("id") == parts[0]);
                        if (control == null || control.Attribute("onAction") == null) { Console.WriteLine("? unknown command or control: " + parts[0]); break; }
                        var ribbonControl = new RibbonControl(parts[0]);
                        // A toggle button is passed the opposite of its current getPressed value,
                        // which is the new pressed state.
                        if (control.Name.LocalName == "toggleButton")
                            Call((string)control.Attribute("onAction"), ribbonControl, !(bool)Call((string)control.Attribute("getPressed"), ribbonControl));
                        else
                            Call((string)control.Attribute("onAction"), ribbonControl);
                        Console.WriteLine("{0}: {1} done", parts[0], control.Attribute("onAction").Value);
                        break;
                }
            }
            catch (Exception e) { Console.WriteLine("! " + e.GetBaseException().Message); }
            // States are printed after every command, failed or not, and only the changed ones.
            After(() => PrintStates(true));
        }

        private static void Set(string address, string value)
        {
            var at = address.Split('!');
            // "Sheet2!B3" picks the sheet by name in the active workbook, while a bare "B3" uses
            // the active sheet.
            Worksheet sheet = at.Length > 1 ? _excel.ActiveWorkbook.Worksheets[at[0]] : _excel.ActiveSheet;
            var cell = sheet.Range[at.Last()];
            // A leading = makes the value a formula; otherwise text that parses as an
            // invariant-culture number is stored as a double, so "1.5" becomes 1.5 while "1,5"
            // stays text.
            if (value.StartsWith("=")) cell.Formula = value;
            else if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)) cell.Value2 = number;
            else cell.Value2 = value;
            Console.WriteLine("{0}!{1} = {2}", sheet.Name, at.Last(), value);
        }

        private static void Show()
        {
            Worksheet sheet = _excel.ActiveSheet;
            var used = sheet.UsedRange;
            Console.WriteLine("[{0}] {1}", _excel.ActiveWorkbook.Name, sheet.Name);
            for (var r = 1; r <= used.Rows.Count; r++)
                for (var c = 1; c <= used.Columns.Count; c++)
                {
                    var cell = used[r, c];
                    string formula = cell.Formula;
                    // Cells with neither a value nor a formula are skipped, and the formula is
                    // shown only when it starts with =.
                    if (cell.Value2 != null || formula.Length > 0)
                        Console.WriteLine("  {0}{1} = {2}{3}", Column(used.Column + c - 1), used.Row + r - 1, cell.Value2, formula.StartsWith("=") ? "  (" + formula + ")" : "");
                }
        }

        /// <summary>
        /// Uses bijective base 26: 27 gives Column(1)+'A' = AA, 52 gives AZ and 53 gives
        /// Column(2)+'A' = BA.
        /// </summary>
        private static string Column(int column) => column <= 26 ? ((char)('A' + column - 1)).ToString() : Column((column - 1) / 26) + (char)('A' + (column - 1) % 26);

        /// <summary>Prints every control's state through the callbacks the XML names (only the changed ones when asked).</summary>
        private static void PrintStates(bool changedOnly)
        {
            foreach (var control in _controls)
            {
                var id = (string)control.Attribute("id");
                // For each getter the control declares, the attribute name is lowercased after its
                // get prefix is dropped; for example, getEnabled gives enabled=True.
                var state = string.Join(" ", new[] { "getLabel", "getEnabled", "getVisible", "getPressed" }
                    .Where(a => control.Attribute(a) != null)
                    .Select(a => a.Substring(3).ToLowerInvariant() + "=" + Try(() => Call((string)control.Attribute(a), new RibbonControl(id)))));
                // Controls with no getters are skipped, and in changed-only mode so is any control
                // whose line equals the stored one.
                if (state.Length == 0 || changedOnly && _states.TryGetValue(id, out var old) && old == state) continue;
                _states[id] = state;
                Console.WriteLine("  {0,-12} {1,-28} {2}", control.Name.LocalName, id, state);
            }
            Console.WriteLine("(ribbon invalidated {0} times) >", RibbonUi.InvalidateCount);
        }

        private static object Try(Func<object> get)
        {
            // A failing getter is shown as ! followed by its message, and the dump goes on.
            try { return get(); }
            catch (Exception e) { return "!" + e.GetBaseException().Message; }
        }

        private static object Call(string method, params object[] args)
        {
            // Callbacks are found by name among Ribbon's public methods, and the reflection
            // wrapper is unwrapped so callers see the callback's own exception.
            try { return typeof(Ribbon).GetMethod(method).Invoke(_ribbon, args); }
            catch (TargetInvocationException e) { throw e.GetBaseException(); }
        }

        /// <summary>Runs after the add-in's queued work and its 150 ms ribbon-refresh throttle.</summary>
        private static void After(Action action)
        {
            var timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(400) };
            // The timer fires only once: the tick stops it, runs the action and then hands the
            // turn back to the reader.
            timer.Tick += (s, e) => { timer.Stop(); action(); Ready.Set(); };
            timer.Start();
        }

        private static void Quit()
        {
            Array custom = new object[0];
            try
            {
                // Either may be null when start failed early: _addIn if its constructor threw, and
                // _ribbon if StartAddIn threw before creating it.
                _ribbon?.OnBeginShutdown(ref custom);
                _addIn?.AutoClose();
            }
            catch (Exception e) { Console.WriteLine("! " + e.GetBaseException().Message); }
            _macroTimer.Stop();
            Console.WriteLine("bye");
            // Ends Dispatcher.Run in Main, which lets the process exit.
            Dispatcher.CurrentDispatcher.InvokeShutdown();
        }
    }
}
