using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Represents a developer trace log
    /// </summary>
    public class DevTraceLogViewModel
    {
        /// <summary>
        /// Gets the log pairs for the error message
        /// </summary>
        public Dictionary<string, string> LogPairs { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevTraceLogViewModel" /> class.
        /// </summary>
        /// <param name="logPairs">Key Value pairs of log entries.</param>
        public DevTraceLogViewModel(Dictionary<string, string> logPairs)
        {
            // Keeps the caller's dictionary instance, so later changes the caller makes to it show
            // up here.
            LogPairs = logPairs;
        }
    }
}
