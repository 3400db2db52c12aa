/*
 * Wraps a log4net logger for a given type and adds the header from the process log generator to
 * most messages. The same generator holds the metrics that are exposed and extended here.
 * LogAction passes the logger and the header to ActionLogger. SetContext stores an ActivityId in
 * the logical thread context so log patterns can render it. A separate setter class copies the
 * latest server URL and token from two streams into log4net's global context.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Logging.LoggingProxy
{
    using System.Reactive.Linq;

    using Dorrilia.Plugins.Data;
    using Dorrilia.Plugins.Data.Models;
    using Dorrilia.Plugins.Data.Repositories;
    using Dorrilia.Plugins.Logging.ProcessMetrics;

    using log4net;
    using log4net.Appender;
    using log4net.Repository.Hierarchy;

    public partial class LoggingProxy : ILoggingProxy
    {
        private readonly ILog _log;

        private readonly IProcessLogGenerator _logGenerator;

        public LoggingProxy(IProcessLogGenerator logGenerator, Type type)
        {
            this._logGenerator = logGenerator;

            this._log = LogManager.GetLogger(type);
        }

        /// <summary>
        /// Reads the generator's metrics on every access; nothing is cached in the proxy.
        /// </summary>
        public IReadOnlyDictionary<string, string> HeaderMetrics => this._logGenerator.Metrics;

        public void AddCustomMetrics(string key, string value)
        {
            this._logGenerator.AddCustomMetrics(key, value);
        }

        public void LogAction(UserActions action, Action fn)
        {
            ActionLogger.LogAction(this._log, action, fn, this._logGenerator.LogHeader);
        }
        
        /// <summary>
        ///     This method sets logical thread level context for later use by log4net in its output formatted logs.
        /// </summary>
        /// <param name="context">User Actions enumeration value.</param>
        /// <param name="extraContext">Any additional info that will be shown alongside the context in output logs.</param>
        public void SetContext(UserActions context, string extraContext = "")
        {
            // Replaces any earlier context for this logical flow. The correlation ID is created
            // later, when the ActivityId is first turned into text, not at this point.
            log4net.LogicalThreadContext.Properties["contextId"] = new ActivityId(context, extraContext);
        }

        public void Info(object message, bool logWithHeader = false)
        {
            // Without the flag the message is written bare. Warn and Error below always add the
            // header.
            if (logWithHeader)
            {
                this._log.Info($"{this._logGenerator.LogHeader}::: {message.ToString()}");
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
                this._log.Debug($"{this._logGenerator.LogHeader}::: {message.ToString()}");
            }
            else
            {
                this._log.Debug(message.ToString());
            }
        }

        public void Warn(object message)
        {
            this._log.Warn($"{this._logGenerator.LogHeader}::: {message.ToString()}");
        }

        public void Warn(string message, Exception thrown)
        {
            // A null exception is replaced so the message still gets logged, followed by the
            // default exception message. Only the exception's Message is written, never its stack
            // trace.
            if (thrown == null)
            {
                thrown = new Exception();
            }

            this._log.Warn($"{this._logGenerator.LogHeader}::: {message} : {thrown.Message}");
        }

        public void Error(object message)
        {
            this._log.Error($"{this._logGenerator.LogHeader}::: {message.ToString()}");
        }

        public void Error(string message, Exception thrown)
        {
            if (thrown == null)
            {
                thrown = new Exception();
            }

            this._log.Error($"{this._logGenerator.LogHeader}::: {message} : {thrown.Message}");
        }
    }

    public class QuatavioLoggingSetter
    {
        public QuatavioLoggingSetter(IAuthenticationRepository authenticationRepo, IObservable<string> quatavioServerUrl)
        {
            // Each new value overwrites the global property, so later log output uses the latest
            // URL and token. These subscriptions are never disposed here.
            quatavioServerUrl.Subscribe(
                (url) =>
                    {
                        log4net.GlobalContext.Properties["LogBaseUrl"] = url;
                    });

            authenticationRepo.TokenStream.Subscribe(
                (token) =>
                    {
                        log4net.GlobalContext.Properties["LogKey"] = token.Value;
                    });
        }
    }
}
