/*
 * Exposes a feature toggle's value as an observable stream of T.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IObservableFeatureToggle<T>
    {
        IObservable<T> FeatureValueStream { get; }
    }
}
