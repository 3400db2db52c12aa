/*
 * Wraps a log4net logger for one type together with a process log generator. Messages get the
 * generator's header as a prefix, actions are timed through ActionLogger, and context and global
 * properties are set through log4net. The constructor also gives the generator a lookup that reads
 * global properties back, so values stored with TrySetProperty can reach it. The generic subclass
 * takes its logger type from its type argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using log4net;
using log4net.Appender;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Logging.LoggingProxy.Classes
{
    public partial class LoggingProxy : Interfaces.ILoggingProxy, ILoggingProxy
    {
        private readonly ILog _log;
        private readonly IProcessLogGenerator _logGenerator;
        
        public LoggingProxy(IProcessLogGenerator logGenerator, Type type)
        {
            this._logGenerator = logGenerator;
            this._log = LogManager.GetLogger(type);

            // A failed lookup or a null value gives an empty string rather than null.
            this._logGenerator.GetGlobalPropertyFunction = (s =>
            {
                return TryGetProperty(s, out var value) ? value?.ToString() ?? string.Empty : string.Empty;
            });
        }

        public IReadOnlyDictionary<string, string> HeaderMetrics { get { return _logGenerator.Metrics; } }
        public void AddCustomMetrics(string key, string value)
        {
            _logGenerator.AddCustomMetrics(key, value);
        }

        public void LogAction(UserActions action, Action fn)
        {
            ActionLogger.LogAction(this._log, action, fn, _logGenerator.LogHeader);
        }

        public void SetContext(UserActions context, string extraContext = "")
        {
            // Stored in log4net's logical thread context; the label text is computed later, when
            // ActivityId.ToString runs.
            log4net.LogicalThreadContext.Properties["contextId"] = new ActivityId(context, extraContext);
        }

        public bool TrySetProperty(string key, object value)
        {
            try
            {
                log4net.GlobalContext.Properties[key] = value;
                return true;
            }
            catch { }

            return false;
        }

        public bool TryGetProperty(string key, out object value)
        {
            try
            {
                // True means only that the read did not throw; the value may still be null.
                value = log4net.GlobalContext.Properties[key];
                return true;
            }
            catch { }
            value = null;
            return false;
        }

        /// <summary>
        /// The message must not be null, because ToString is called on it in both branches.
        /// </summary>
        public void Info(object message, bool logWithHeader = false)
        {
            if (logWithHeader)
            {
                this._log.Info(_logGenerator.LogHeader + "::: " + message.ToString());
            }
            else
            {
                this._log.Info(message.ToString());
            }
        }

        public void Debug(object message, bool logWithHeader = false)
        {
            if (logWithHeader)
            {
                this._log.Debug(_logGenerator.LogHeader + "::: " + message.ToString());
            }
            else
            {
                this._log.Debug(message.ToString());
            }
        }

        public void Warn(object message)
        {
            // Unlike Info and Debug, Warn and Error always add the header.
            this._log.Warn(_logGenerator.LogHeader + "::: " + message.ToString());
        }

        public void Warn(string message, Exception thrown)
        {
            // A null exception becomes an empty one, so the entry still ends with a default
            // message; only the Message text is logged, never the stack trace.
            if (thrown == null)
            {
                thrown = new Exception();
            }
            this._log.Warn(this._logGenerator.LogHeader + "::: " + message + " : " + thrown.Message);
        }

        public void Error(object message)
        {
            this._log.Error(this._logGenerator.LogHeader + "::: " + message.ToString());
        }

        public void Error(string message, Exception thrown)
        {
            if (thrown == null)
            {
                thrown = new Exception();
            }
            this._log.Error(this._logGenerator.LogHeader + "::: " + message + " : " + thrown.Message);
        }
    }

    /// <summary>
    /// The logger is named after T, so no calling type needs to be passed.
    /// </summary>
    public class LoggingProxy<T> : LoggingProxy, ILoggingProxy<T>
    {
        public LoggingProxy(IProcessLogGenerator logGenerator) : base(logGenerator, typeof(T)) { }
    }
}
