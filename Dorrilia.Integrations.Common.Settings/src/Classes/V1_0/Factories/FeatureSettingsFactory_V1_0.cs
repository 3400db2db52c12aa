/*
 * Copies a feature's name and enabled flag between the runtime and stored version-1.0 forms, with
 * one static overload per direction.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
{
	public class FeatureSettingsFactory_V1_0
	{
		/// <summary>
		/// Both overloads return null for a null input, so a null list entry stays null after
		/// conversion.
		/// </summary>
		internal static FeatureSettings_V1_0 Create(IFeatureSettings featureSettings)
		{
			if (featureSettings == null)
			{
				return null;
			}

			return new FeatureSettings_V1_0()
			{
				Name = featureSettings.Name,
				IsEnabled = featureSettings.IsEnabled
			};
		}

		internal static IFeatureSettings Create(FeatureSettings_V1_0 featureSettings)
		{
			if (featureSettings == null)
			{
				return null;
			}

			return new FeatureSettings()
			{
				Name = featureSettings.Name,
				IsEnabled = featureSettings.IsEnabled
			};
		}
	}
}
