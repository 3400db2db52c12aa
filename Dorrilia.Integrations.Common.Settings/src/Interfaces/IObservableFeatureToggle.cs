/*
 * Exposes a toggle's enabled state as an observable stream of boolean values.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IObservableFeatureToggle
    {
        IObservable<bool> FeatureEnabledStream { get; }
    }
}
