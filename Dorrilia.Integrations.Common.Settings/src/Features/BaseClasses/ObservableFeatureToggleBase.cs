/*
 * Base for feature toggles whose state is held in a BehaviorSubject and pushed to observers. The
 * constructor subscribes to reevaluation messages. A message carrying this toggle's FeatureName
 * triggers an async provider read, and a successful result becomes the new state.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Messages;
using FeatureToggle.Core;
using System;
using System.Reactive.Subjects;

namespace Dorrilia.Integrations.Common.Settings.Features.BaseClasses
{
    public abstract class ObservableFeatureToggleBase : IFeatureToggle, IObservableFeatureToggle
    {
        public abstract string FeatureName { get; }
        
        /// <summary>
        /// Starts true, so the feature counts as enabled until a reevaluation message delivers a
        /// value.
        /// </summary>
        private BehaviorSubject<bool> _featureEnabledStream = new(true);
        
        protected ObservableFeatureToggleBase(IAsyncBooleanToggleProvider toggleValueProvider, IReactiveMessageQueue messageQueue)
        {
            ToggleValueProvider = toggleValueProvider ?? throw new ArgumentNullException(nameof(toggleValueProvider));
            
            messageQueue.MessageStream<ReevaluateFeatureToggleMessage>().Subscribe(async m =>
            {
                // Messages for other toggles are ignored, so a reevaluation message affects only
                // the toggle whose name matches.
                if (m.FeatureName != FeatureName)
                {
                    return;
                }

                bool featureValue;
                try
                {
                    featureValue = await ToggleValueProvider.EvaluateBooleanToggleValueAsync(this);
                }
                catch (Exception)
                {
                    // Keep the current state when the provider cannot be read.
                    return;
                }
                // OnNext updates Value, which FeatureEnabled reads, and notifies every
                // FeatureEnabledStream subscriber, even when the value is unchanged.
                _featureEnabledStream.OnNext(featureValue);
            });
        }

        protected IAsyncBooleanToggleProvider ToggleValueProvider { get; set; }

        public virtual bool FeatureEnabled => _featureEnabledStream.Value;

        public IObservable<bool> FeatureEnabledStream => _featureEnabledStream;

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
