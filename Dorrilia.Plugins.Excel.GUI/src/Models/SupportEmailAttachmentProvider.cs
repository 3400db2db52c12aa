using System.IO;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    /// <summary>
    /// Attaches the add-in's current log file to support e-mails, when it exists.
    /// </summary>
    public class SupportEmailAttachmentProvider : ISupportEmailAttachmentProvider
    {
        private const string LogFilePathSuffix = @"\log.txt";
        private readonly ILoggingProxy _log;
        private readonly IApplicationVersionController _appVersionController;

        public SupportEmailAttachmentProvider(ILoggingFactory<SupportEmailAttachmentProvider> loggingFactory,
            IApplicationVersionController appVersionController)
        {
            _log = loggingFactory.Create();
            _appVersionController = appVersionController;
        }

        public string[] GetAttachmentFiles()
        {
            // The rolling appender's path may be its folder: the file name is then appended.
            var logFilePath = _log.GetRollingFileAppenderFilePath(_appVersionController.CurrentApplicationVersion());
            if (!logFilePath.Contains(LogFilePathSuffix))
            {
                logFilePath += LogFilePathSuffix;
            }

            return File.Exists(logFilePath) ? new[] { logFilePath } : new string[0];
        }
    }
}
