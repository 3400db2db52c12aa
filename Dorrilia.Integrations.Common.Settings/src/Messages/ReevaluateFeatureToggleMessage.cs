/*
 * Immutable message naming one flag, published after user updates and flag changes.
 */
namespace Dorrilia.Integrations.Common.Settings.Messages
{
    public class ReevaluateFeatureToggleMessage {
        
        public string FeatureName { get; }

        public ReevaluateFeatureToggleMessage(string featureName)
        {
            FeatureName = featureName;
        }

    }
}
