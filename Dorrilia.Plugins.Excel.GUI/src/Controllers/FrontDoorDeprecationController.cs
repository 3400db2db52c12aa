/*
 * Reacts to the front-door feature toggle being switched off at runtime. It disables the matching
 * feature setting and, unless universal login is already in use, notifies the user and re-saves
 * the data source settings. The constructor subscribes to the feature toggle's value stream, and
 * each false value emitted there runs the whole sequence in OnFrontDoorFeatureChanged. Settings
 * are read and written only through the application settings repository, and the notification goes
 * out through the reactive message queue.
 */
using System;
using System.Linq;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Extensions;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class FrontDoorDeprecationController
    {
        private readonly FrontdoorSettingsToggle _frontdoorSettingsToggle;
        private readonly IApplicationSettingsRepository _applicationSettingsRepository;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IExcelStringProvider _excelStringProvider;

        public FrontDoorDeprecationController(FrontdoorFeatureToggle frontdoorFeatureToggle, FrontdoorSettingsToggle frontdoorSettingsToggle,
            IApplicationSettingsRepository applicationSettingsRepository, IReactiveMessageQueue messageQueue, IExcelStringProvider excelStringProvider)
        {
            _frontdoorSettingsToggle = frontdoorSettingsToggle;
            _applicationSettingsRepository = applicationSettingsRepository;
            _messageQueue = messageQueue;
            _excelStringProvider = excelStringProvider;
            // The subscription is made only when both toggles are true at construction. If either
            // is false at that moment, this instance never observes later changes to the feature
            // value.
            if (frontdoorSettingsToggle.FeatureValue && frontdoorFeatureToggle.FeatureValue)
            {
                frontdoorFeatureToggle.FeatureValueStream.Subscribe(OnFrontDoorFeatureChanged);
            }
        }

        private void OnFrontDoorFeatureChanged(bool value)
        {
            // True values are ignored; only a switch to false triggers the steps below.
            if (!value)
            {
                // turn off setting
                _applicationSettingsRepository.AddOrUpdateFeatureSettings(new FeatureSettings
                {
                    IsEnabled = false,
                    Name = _frontdoorSettingsToggle.FeatureName
                });

                // The feature setting has already been disabled by this point, so that change
                // stands even when the early return below is taken.
                var settings = _applicationSettingsRepository.LoadSettings();
                if (settings.UseUniversalLogin)
                {
                    // nothing to do
                    return;
                }

                // The dialog is a general notification that carries the deprecation title and
                // message from the string provider and a single close button command.
                var message = new ShowMessageDialogMessage(Guid.NewGuid());
                ((IObserver<UiMessageType>)message.MessageTypeStream).OnNext(UiMessageType.GeneralNotification);
                ((IObserver<string>)message.TitleStream).OnNext(_excelStringProvider.FrontDoorDeprecatedTitle);
                ((IObserver<string>)message.SubtitleStream).OnNext(_excelStringProvider.FrontDoorDeprecatedMessage);

                message.CommandsSourceCache.Edit(o =>
                {
                    o.AddOrUpdate(MessageDialogExtensions.CreateCloseButtonCommandOptions());
                });

                _messageQueue.Publish(message);

                // Saves the data source whose name matches the selected one (null if none matches)
                // along with the full list, passing true as the third argument. The environment is
                // the one named as the selected universal login environment, else the first
                // environment, else null when the list is empty.
                _applicationSettingsRepository.SaveDataSourceSettings(
                    settings.DataSources.FirstOrDefault(d => d.Name == settings.SelectedDataSourceName),
                    settings.DataSources,
                    true,
                    settings.Environments.FirstOrDefault(e => e.Name == settings.SelectedUniversalLoginEnvironment)
                    ?? settings.Environments.FirstOrDefault());
            }
        }
    }
}
