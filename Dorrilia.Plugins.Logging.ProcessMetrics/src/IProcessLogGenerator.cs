using System;
using System.Collections.Generic;
using log4net;

namespace Dorrilia.Plugins.Logging.ProcessMetrics
{
    public interface IProcessLogGenerator
    {
        /// <summary>
        /// Returns a new merged dictionary on each read; changing it does not affect stored
        /// metrics.
        /// </summary>
        Dictionary<string,string> Metrics { get; }

        /// <summary>
        /// Allows for override or add of custom metrics. 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void AddCustomMetrics(string key, string value);

        void ClearCustomMetrics();

        /// <summary>
        /// Every metric as "key = value; " pairs, used as the prefix of each action log line.
        /// </summary>
        string LogHeader { get; }
        void LogAction(ILog log, UserActions refresh, Action fn);

        /// <summary>
        /// Reads a log4net global property by name; set by the logging proxy.
        /// </summary>
        Func<string, string> GetGlobalPropertyFunction { get; set; }
    }
}
