/*
 * Base for feature toggles that keep their current value in a BehaviorSubject. FeatureValue reads
 * the latest value, and FeatureValueStream replays it to each new subscriber. The value changes
 * only when a ReevaluateFeatureToggleMessage naming this toggle arrives on the queue. The
 * providers are then asked in order, the first one that yields a value wins, and otherwise the
 * fallback provider supplies it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorrilia.Integrations.Common.Settings.Features.BaseClasses
{
    public abstract class ObservableFeatureToggleBase<T> : IObservableFeatureToggle<T>, IFeatureToggle<T>
    {
        /// <summary>
        /// Starts at default(T). Only the defaultValue constructor pushes a different starting
        /// value, so other toggles report default(T) until the first reevaluation.
        /// </summary>
        private readonly BehaviorSubject<T> _featureValueStream = new BehaviorSubject<T>(default(T));

        protected ObservableFeatureToggleBase(IAsyncFeatureToggleValueProvider<T> toggleValueProvider, IReactiveMessageQueue messageQueue)
            : this(toggleValueProvider, messageQueue, default(T))
        {
        }

        protected ObservableFeatureToggleBase(IAsyncFeatureToggleValueProvider<T> toggleValueProvider, IReactiveMessageQueue messageQueue, T defaultValue)
            : this(toggleValueProvider, messageQueue, () => Task.FromResult(defaultValue))
        {
            _featureValueStream.OnNext(defaultValue);
        }

        protected ObservableFeatureToggleBase(IAsyncFeatureToggleValueProvider<T> toggleValueProvider, IReactiveMessageQueue messageQueue, Func<Task<T>> fallBackValueProvider)
            : this(new[] { toggleValueProvider }, messageQueue, fallBackValueProvider)
        {
        }

        protected ObservableFeatureToggleBase(IEnumerable<IAsyncFeatureToggleValueProvider<T>> toggleValueProviders, IReactiveMessageQueue messageQueue, Func<Task<T>> fallBackValueProvider)
        {
            FallBackValueProvider = fallBackValueProvider;

            // Only the provider list is null-checked; a null messageQueue throws at the subscribe
            // call below.
            ToggleValueProviders = toggleValueProviders ?? throw new ArgumentNullException(nameof(toggleValueProviders));

            messageQueue.MessageStream<ReevaluateFeatureToggleMessage>()
                .Subscribe(async m =>
                {
                    // Messages for other toggles are ignored. The name comparison is ordinal and
                    // case-sensitive.
                    if (m.FeatureName != FeatureName)
                    {
                        return;
                    }

                    try
                    {
                        await UpdateFeatureValue();
                    }
                    catch (Exception)
                    {
                        // The previous value is kept when evaluation fails.
                    }
                });
        }

        private async Task UpdateFeatureValue()
        {
            foreach (var provider in ToggleValueProviders)
            {
                var valueResult = await provider.EvaluateToggleValueAsync(this);
                // A provider with no value for this toggle hands over to the next one, so the
                // order of ToggleValueProviders is the priority order.
                if (valueResult.TryGetValue(out T val))
                {
                    _featureValueStream.OnNext(val);
                    return;
                }
            }

            var subject = _featureValueStream;
            // Reached only when no provider gave a value, which includes an empty provider list.
            var currentValue = await FallBackValueProvider();
            subject.OnNext(currentValue);
        }

        public abstract string FeatureName { get; }

        protected Func<Task<T>> FallBackValueProvider { get; }

        protected IEnumerable<IAsyncFeatureToggleValueProvider<T>> ToggleValueProviders { get; set; }

        public T FeatureValue => _featureValueStream.Value;

        public IObservable<T> FeatureValueStream => _featureValueStream;

        public override string ToString() => GetType().Name;
    }
}
