using Dorrilia.Plugins.Logging.ProcessMetrics;
using log4net;
using log4net.Appender;
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Logging.LoggingProxy
{
    using Hierarchy = log4net.Repository.Hierarchy;

    public interface ILoggingProxy
    {
        /// <summary>
        /// Read-only view of the metrics the header is built from; AddCustomMetrics adds to them.
        /// </summary>
        IReadOnlyDictionary<string, string> HeaderMetrics { get; }
        void AddCustomMetrics(string key, string value);
        /// <summary>
        /// Runs fn, logging start, any exception and duration, and rethrows whatever fn throws.
        /// </summary>
        void LogAction(UserActions action, Action fn);
        void Info(object message, bool logWithHeader = false);
        void Debug(object message, bool logWithHeader = false);
        /// <summary>
        /// Unlike Info and Debug, warnings and errors always carry the process header.
        /// </summary>
        void Warn(object message);
        void Warn(string message, Exception thrown);
        void Error(object message);
        void Error(string message, Exception thrown);

        string GetRollingFileAppenderFilePath(Version currentApplicationVersion);

        /// <summary>
        ///     This method sets logical thread level context for later use by log4net in its output formatted logs.
        /// </summary>
        /// <param name="context">User Actions enumeration value.</param>
        /// <param name="extraContext">Any additional info that will be shown alongside the context in output logs.</param>
        void SetContext(UserActions context, string extraContext = "");
    }
}
