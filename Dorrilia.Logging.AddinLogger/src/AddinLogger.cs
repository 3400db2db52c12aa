/*
 * Wraps a log4net logger for the given type together with a process log generator created per
 * instance. Warn, WarnFormat and Error always put the generator's header, then ":::", before the
 * text, and Info does so only on request. Custom metrics and user actions are passed straight to
 * the generator, and actions are first converted to the generator's own enum.
 */
namespace Dorrilia.Logging.AddinLogger{
    using log4net;
    using Dorrilia.Plugins.Logging.ProcessMetrics;
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class AddinLogger{
        private readonly ILog _Log;
        /// <summary>
        /// The header is read again at every log call, so messages show whatever header the
        /// generator reports at that moment.
        /// </summary>
        private readonly IProcessLogGenerator _logGenerator;

        [ExcludeFromCodeCoverage]
        public AddinLogger(Type type) {
            _Log           = LogManager.GetLogger(type);
            _logGenerator = new ProcessLogGenerator();
        }

        [ExcludeFromCodeCoverage]
        public void AddCustomMetrics(string key, string value) {
            _logGenerator.AddCustomMetrics(key, value);
        }

        [ExcludeFromCodeCoverage]
        public void LogAction(LogUserActions action, Action fn) {
            // The logger is passed along with the delegate, so the generator writes through this
            // instance's log4net logger.
            _logGenerator.LogAction(_Log, LogUserActionConverter.GetUserAction(action), fn);
        }

        [ExcludeFromCodeCoverage]
        public void Info(Object message, Boolean logWithHeader = false) {
            // For example, Info("saved") logs "saved", while Info("saved", true) logs the header
            // followed by "::: saved".
            if (logWithHeader){
                _Log.Info($"{_logGenerator.LogHeader}::: {message.ToString()}");
            }
            else{
                // The message must not be null, because ToString is called on it here and in the
                // other Object overloads.
                _Log.Info(message.ToString());
            }
        }

        [ExcludeFromCodeCoverage]
        public void Warn(Object message) {
            _Log.Warn($"{_logGenerator.LogHeader}::: {message.ToString()}");
        }

        /// <summary>
        /// Log with exception instead of string
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Warn(String message, Exception thrown) {
            // Only the exception's Message is written, and the exception object is not passed to
            // log4net, so no stack trace appears.
            _Log.Warn($"{_logGenerator.LogHeader}::: {message} : {thrown.Message}");
        }

        [ExcludeFromCodeCoverage]
        public void WarnFormat(Object message) {
            _Log.WarnFormat($"{_logGenerator.LogHeader}::: {message.ToString()}");
        }

        /// <summary>
        /// Log with exception instead of string
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void WarnFormat(String message, Exception thrown) {
            _Log.WarnFormat($"{_logGenerator.LogHeader}::: {message} : {thrown.Message}");
        }

        [ExcludeFromCodeCoverage]
        public void Error(Object message) {
            _Log.Error($"{_logGenerator.LogHeader}::: {message.ToString()}");
        }

        /// <summary>
        /// Log with exception instead of string
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Error(String message, Exception thrown) {
            _Log.Error($"{_logGenerator.LogHeader}::: {message} : {thrown.Message}");
        }
    }
}
