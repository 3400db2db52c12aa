/*
 * Declares the logging surface that consumers depend on: level methods with header prefixes, timed
 * action logging, header metrics, context and global property access, and a rolling file path
 * looked up by application version.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.Logging.LoggingProxy.Interfaces
{
    public interface ILoggingProxy
    {
        IReadOnlyDictionary<string, string> HeaderMetrics { get; }
        void AddCustomMetrics(string key, string value);

        void LogAction(UserActions action, Action fn);

        /// <summary>
        /// Info and Debug add the header only when asked; the Warn and Error overloads have no such
        /// flag.
        /// </summary>
        void Info(object message, bool logWithHeader = false);

        void Debug(object message, bool logWithHeader = false);

        void Warn(object message);


        void Warn(string message, Exception thrown);

        void Error(object message);


        void Error(string message, Exception thrown);

        string GetRollingFileAppenderFilePath(Version currentApplicationVersion);

        void SetContext(UserActions context, string extraContext = "");

        bool TrySetProperty(string key, object value);

        bool TryGetProperty(string key, out object value);

    }
}
