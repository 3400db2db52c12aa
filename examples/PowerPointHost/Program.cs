// Example host: does what PowerPoint does when it loads the add-in (create the add-in, ask it for the ribbon, GetCustomUI,
// onLoad, Startup) against the in-memory PowerPoint stand-in, then reads typed control ids and calls the ribbon callbacks
// named in the ribbon XML; `show` prints the slides and shapes. With --start-screen it starts with no presentation open, as
// PowerPoint's start screen does; `new` adds a presentation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Dorrilia.PowerPointAddIn;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PowerPointHost
{
    public static class Program
    {
        /// <summary>
        /// Only Id is set; the host creates a fresh one for each callback, carrying the id the
        /// callback is for.
        /// </summary>
        private class Control : IRibbonControl { public string Id { get; set; } }
        /// <summary>
        /// Count goes up by one for each Invalidate the ribbon asks for, and PrintStates prints it
        /// after every command.
        /// </summary>
        private class RibbonUI : IRibbonUI { public int Count; public void Invalidate() => Count++; }

        private static Application _powerPoint;
        private static PowerPointAddin _addIn;
        private static PowerPointRibbon _ribbon;
        private static readonly RibbonUI Ui = new RibbonUI();
        /// <summary>
        /// Holds every element of the ribbon XML that has an id attribute. It stays empty until
        /// Start has parsed the XML, so PrintStates prints no control lines before then.
        /// </summary>
        private static List<XElement> _controls = new List<XElement>();
        /// <summary>
        /// Keeps the last printed state text per control id, so a changed-only print can skip
        /// controls whose text is the same as before.
        /// </summary>
        private static readonly Dictionary<string, string> States = new Dictionary<string, string>();
        /// <summary>
        /// Hands control between threads: the console thread reads a line only after the previous
        /// command's states are printed. It starts unset, so the first read also waits for Start.
        /// </summary>
        private static readonly AutoResetEvent Ready = new AutoResetEvent(false);

        [STAThread]
        public static void Main(string[] args)
        {
            ExcelHost.MonoDispatcher.Install();
            var dispatcher = Dispatcher.CurrentDispatcher;
            // An exception escaping a dispatcher callback is printed and marked handled, so
            // Dispatcher.Run keeps going.
            dispatcher.UnhandledException += (s, e) => { Console.WriteLine("! " + e.Exception.GetBaseException().Message); e.Handled = true; };
            // Start is queued rather than called, so it runs inside Dispatcher.Run on this STA
            // thread. Passing false prints every control's state once, not only the changed ones.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Do(() => Start(!args.Contains("--start-screen")), false)));
            // The blocking Console.ReadLine runs on a background thread so the dispatcher stays
            // free. IsBackground means this thread does not keep the process alive.
            new Thread(() =>
            {
                string line;
                while (Ready.WaitOne() && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var typed = line.Trim();
                    // No Do runs for an empty line, so the thread sets Ready itself; without this
                    // the next WaitOne would block forever.
                    if (typed.Length == 0) Ready.Set();
                    else dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Do(() => Run(typed), true)));
                }
                // At end of input or "quit", Shutdown runs through Try, which turns a failure into
                // a discarded string. InvokeShutdown then ends Dispatcher.Run, and Main returns.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { Try(() => { _addIn?.Shutdown(); return null; }); Console.WriteLine("bye"); Dispatcher.CurrentDispatcher.InvokeShutdown(); }));
            }) { IsBackground = true }.Start();
            Dispatcher.Run();
        }

        private static void Start(bool withPresentation)
        {
            _powerPoint = new Application();
            // With --start-screen no presentation exists while the add-in is created and started.
            if (withPresentation) NewPresentation();
            _addIn = new PowerPointAddin(_powerPoint);
            _ribbon = _addIn.CreateRibbonExtensibilityObject();
            var xml = _ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation");
            var customUi = XElement.Parse(xml);
            // The onLoad callback receives Ui, so every Invalidate the add-in makes afterwards is
            // counted.
            Call((string)customUi.Attribute("onLoad"), Ui);
            _addIn.Startup();
            _controls = customUi.Descendants().Where(e => e.Attribute("id") != null).ToList();
        }

        private static void Run(string line)
        {
            // Built-in commands are matched before control ids, so a control whose id is "show" or
            // "new" cannot be pressed.
            if (line == "show") { Show(); return; }
            if (line == "new") { NewPresentation(); Console.WriteLine("new: {0} open", _powerPoint.ActivePresentation.Name); return; }
            var control = _controls.FirstOrDefault(c => (string)c.Attribute("id") == line);
            // An unknown id and a control without onAction give the same message.
            if (control?.Attribute("onAction") == null) { Console.WriteLine("? unknown command or control: " + line); return; }
            Call((string)control.Attribute("onAction"), new Control { Id = line });
            Console.WriteLine("{0}: {1} done", line, control.Attribute("onAction").Value);
        }

        private static void NewPresentation() => _powerPoint.Presentations.Add().Slides.Add(1, PpSlideLayout.ppLayoutBlank);

        private static void Show()
        {
            foreach (Slide slide in _powerPoint.ActivePresentation.Slides)
            {
                Console.WriteLine("Slide {0}", slide.SlideIndex);
                foreach (Shape shape in slide.Shapes)
                {
                    Console.WriteLine("  {0} ({1}) {2}", shape.Name, shape.Type, shape.TextFrame.TextRange.Text);
                    // Table is checked on each pass, so shapes without a table print no rows. Rows
                    // and columns are 1-based.
                    for (var r = 1; shape.Table != null && r <= shape.Table.Rows.Count; r++)
                        Console.WriteLine("    | " + string.Join(" | ", Enumerable.Range(1, shape.Table.Columns.Count).Select(c => shape.Table.Cell(r, c).Shape.TextFrame.TextRange.Text)));
                }
            }
        }

        /// <summary>Runs an action (a WPF window that can't open under Mono ends it with a printed message), then prints the ribbon states.</summary>
        private static void Do(Action action, bool changedOnly)
        {
            // If HOST_TRACE is set, the full exception with its stack is printed.
            try { action(); }
            catch (Exception e) { Console.WriteLine("! " + (Environment.GetEnvironmentVariable("HOST_TRACE") != null ? e.ToString() : e.GetBaseException().Message)); }
            // The Background-priority timer fires after 300 ms, once higher-priority dispatcher
            // work is done. The states are therefore printed after the command's own output, and
            // only then is Ready set.
            var timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(300) };
            timer.Tick += (s, e) => { timer.Stop(); PrintStates(changedOnly); Ready.Set(); };
            timer.Start();
        }

        private static void PrintStates(bool changedOnly)
        {
            foreach (var control in _controls)
            {
                var id = (string)control.Attribute("id");
                // Substring(3) drops "get". A control with getLabel and getEnabled gives
                // "label=<label> enabled=True", and a failing callback shows "!message" in its
                // place.
                var state = string.Join(" ", new[] { "getLabel", "getEnabled", "getVisible" }.Where(a => control.Attribute(a) != null)
                    .Select(a => a.Substring(3).ToLowerInvariant() + "=" + Try(() => Call((string)control.Attribute(a), new Control { Id = id }))));
                // && binds tighter than ||. Controls with no get* attribute are always skipped;
                // others are skipped only when printing changed states and the text is unchanged.
                if (state.Length == 0 || changedOnly && States.TryGetValue(id, out var old) && old == state) continue;
                States[id] = state;
                Console.WriteLine("  {0,-12} {1,-20} {2}", control.Name.LocalName, id, state);
            }
            Console.WriteLine("(ribbon invalidated {0} times) >", Ui.Count);
        }

        private static object Try(Func<object> get)
        {
            try { return get(); }
            catch (Exception e) { return "!" + e.GetBaseException().Message; }
        }

        private static object Call(string method, params object[] args)
        {
            // The lookup is by name among PowerPointRibbon's public methods. The
            // TargetInvocationException is unwrapped so callers see the callback's own exception.
            try { return typeof(PowerPointRibbon).GetMethod(method).Invoke(_ribbon, args); }
            catch (TargetInvocationException e) { throw e.GetBaseException(); }
        }
    }
}
