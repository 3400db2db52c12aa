using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    /// <summary>
    /// Logs the changes a pivot makes to a connection (its change report against the sheet), when tenant logging is on.
    /// </summary>
    public class ChangeLoggerFacade
    {
        private static readonly ILoggingProxy _log = new LoggingFactory<ChangeLoggerFacade>().Create();
        private readonly IKernelFacade _kernelFacade;

        public ChangeLoggerFacade(IKernelFacade kernelFacade)
        {
            _kernelFacade = kernelFacade;
        }

        /// <summary>Returns the number of changes logged (0 when tenant logging is off).</summary>
        public int LogChanges(DorriliaConnection connection)
        {
            if (_kernelFacade.TenantLoggingFeatureToggle?.FeatureValue != true) return 0;
            var changes = connection.GenerateChangeReport();
            foreach (var change in changes)
            {
                _log.Info($"Pivot change on connection {connection.Guid}: {change.Change} {change.PivotableName} {change.MemberName}");
            }
            return changes.Count;
        }
    }
}
