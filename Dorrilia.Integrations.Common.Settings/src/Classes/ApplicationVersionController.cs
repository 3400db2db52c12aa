/*
 * Checks the running add-in's version through the version checker and announces the outcome on the
 * reactive message queue. The version is fixed at construction. CanPerformUpdates is read from the
 * installer helper each time a message is built. CheckApplicationVersion runs the deprecated check
 * before the end-of-life check. The two checks are independent, so a version listed under both
 * levels produces both sets of messages.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;
using System.Reactive.Subjects;
using Installer.Helpers.Interfaces;
using Dorrilia.Integrations.Common.Settings.Messages;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class ApplicationVersionController : IApplicationVersionController
    {
        private readonly IReactiveMessageQueue _messageQueue;

        private IApplicationVersionChecker _applicationVersionChecker;

        private IAdvInstallerHelper _installerHelper;

        private Version _currentApplicationVersion;

        private static ILoggingProxy _log;

        public ApplicationVersionController(IReactiveMessageQueue messageQueue, IApplicationVersionChecker appVersionCheck, Version currentApplicationVersion, ILoggingFactory<ApplicationVersionController> loggingFactory, IAdvInstallerHelper installerHelper)
        {
            _messageQueue = messageQueue;
            _currentApplicationVersion = currentApplicationVersion;
            _applicationVersionChecker = appVersionCheck;
            _installerHelper = installerHelper;
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// As async void, this method cannot be awaited by callers, and they cannot catch its
        /// exceptions. Each check fetches the version table again.
        /// </summary>
        public async void CheckApplicationVersion()
        {
            if (await _applicationVersionChecker.IsVersionDeprecated(_currentApplicationVersion))
            {
                // Deprecation publishes the expiry notice first and then disables the add-in,
                // while end of life below only sends a notice.
                _messageQueue.Publish(new ApplicationVersionDeprecatedMessage(await _applicationVersionChecker.GetVersionExpiration(_currentApplicationVersion), CanPerformUpdates));
                _messageQueue.Publish(new DisableAddInMessage());
            }

            if (await _applicationVersionChecker.IsVersionEol(_currentApplicationVersion))
            {
                _messageQueue.Publish(new ApplicationVersionEndOfLifeMessage(await _applicationVersionChecker.GetVersionExpiration(_currentApplicationVersion), CanPerformUpdates));
            }

            await _applicationVersionChecker.IsVersionSupported(_currentApplicationVersion);
        }

        public Version CurrentApplicationVersion()
        {
            return _currentApplicationVersion;
        }

        public IApplicationVersionChecker CurrentApplicationVersionChecker()
        {
            return _applicationVersionChecker;
        }

        /// <summary>
        /// Evaluated on each read, so it reflects the helper's state when the message is built.
        /// </summary>
        public bool CanPerformUpdates { get => _installerHelper.HasUpdater; }
    }
}
