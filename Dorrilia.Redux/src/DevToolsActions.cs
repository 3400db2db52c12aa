namespace Dorrilia.Redux.DevTools
{
    /// <summary>
    /// Opens a metric report: the timings reported until the matching end belong to one report.
    /// </summary>
    public class ReportMetricActionReportStart : IAction
    {
    }

    public class ReportMetricActionReportEnd : IAction
    {
    }

    /// <summary>
    /// Start (Start = true) or end of the timed step Name.
    /// </summary>
    public class ReportMetricAction : IAction
    {
        public ReportMetricAction(string name, bool start)
        {
            Name = name;
            Start = start;
        }

        public string Name { get; }
        public bool Start { get; }
    }

    public static class DevToolsActions
    {
        public static ReportMetricAction ReportMetricStart(string name) => new ReportMetricAction(name, true);

        public static ReportMetricAction ReportMetricEnd(string name) => new ReportMetricAction(name, false);
    }
}
