using Dorrilia.Redux.DevTools;

namespace Dorrilia.Addins.Excel
{
    /// <summary>
    /// Times the import steps: dispatches the metric actions through the store.
    /// </summary>
    public static class DevMetricsHelper
    {
        public static void DispatchStartMetricReport() => Store.Instance.Dispatch(new ReportMetricActionReportStart());

        public static void DispatchStartMetric(string name) => Store.Instance.Dispatch(DevToolsActions.ReportMetricStart(name));

        public static void DispatchEndMetric(string name) => Store.Instance.Dispatch(DevToolsActions.ReportMetricEnd(name));
    }
}
