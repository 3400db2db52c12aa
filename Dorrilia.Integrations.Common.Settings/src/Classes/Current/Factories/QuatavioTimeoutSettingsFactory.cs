/*
 * Copies QuatavioTimeoutMinutes and RefreshWindowMinutes between the unversioned
 * IQuatavioTimeoutSettings and the V1_0 model, in either direction. ApplicationSettingsFactory
 * uses both overloads.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;

namespace Dorrilia.Integrations.Common.Settings.Classes.Current.Factories
{
    public class QuatavioTimeoutSettingsFactory
    {
        internal static Models.V1_0.QuatavioTimeoutSettings_V1_0 Create(IQuatavioTimeoutSettings quatavioTimeoutSettings)
        {
            // Null input gives null output in both directions. A settings file without timeout
            // settings therefore keeps them null through load and save, and no defaults are filled
            // in.
            if (quatavioTimeoutSettings == null)
            {
                return null;
            }
            return new Models.V1_0.QuatavioTimeoutSettings_V1_0
            {
                QuatavioTimeoutMinutes = quatavioTimeoutSettings.QuatavioTimeoutMinutes,
                RefreshWindowMinutes = quatavioTimeoutSettings.RefreshWindowMinutes
            };
        }
        internal static IQuatavioTimeoutSettings Create(Models.V1_0.QuatavioTimeoutSettings_V1_0 quatavioTimeoutSettings)
        {
            if (quatavioTimeoutSettings == null)
            {
                return null;
            }
            return new QuatavioTimeoutSettings
            {
                QuatavioTimeoutMinutes = quatavioTimeoutSettings.QuatavioTimeoutMinutes,
                RefreshWindowMinutes = quatavioTimeoutSettings.RefreshWindowMinutes
            };
        }
    }
}
