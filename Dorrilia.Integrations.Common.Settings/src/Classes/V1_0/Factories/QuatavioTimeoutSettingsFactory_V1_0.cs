/*
 * Both overloads are static and internal, and ApplicationSettingsFactory_V1_0 calls them while it
 * converts the whole settings object. Each carries just the two minute values, the timeout and the
 * refresh window.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
    {
        /// <summary>
        /// Converts QUATAVIO timeout settings between the runtime form and the stored version-1.0 form,
        /// field by field.
        /// </summary>
        public class QuatavioTimeoutSettingsFactory_V1_0
        {
            /// <summary>
            /// A null source gives null, so an absent timeout section stays absent in the stored
            /// form.
            /// </summary>
            internal static QuatavioTimeoutSettings_V1_0 Create(IQuatavioTimeoutSettings quatavioTimeoutSettings)
            {
                if (quatavioTimeoutSettings == null)
                {
                    return null;
                }

                return new QuatavioTimeoutSettings_V1_0()
                {
                    QuatavioTimeoutMinutes = quatavioTimeoutSettings.QuatavioTimeoutMinutes,
                    RefreshWindowMinutes = quatavioTimeoutSettings.RefreshWindowMinutes
                };
            }

            /// <summary>
            /// Builds the runtime object from the stored form. Values are copied unchanged, with no
            /// range checks on either number.
            /// </summary>
            internal static IQuatavioTimeoutSettings Create(QuatavioTimeoutSettings_V1_0 quatavioTimeoutSettings)
            {
                if (quatavioTimeoutSettings == null)
                {
                    return null;
                }

                return new QuatavioTimeoutSettings()
                {
                    QuatavioTimeoutMinutes = quatavioTimeoutSettings.QuatavioTimeoutMinutes,
                    RefreshWindowMinutes = quatavioTimeoutSettings.RefreshWindowMinutes
                };
            }
        }
    }
