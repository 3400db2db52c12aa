using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Detector of version.
    /// </summary>
    /// <typeparam name="TSource">Source of the request.</typeparam>
    public interface IVersionDetector<TSource>
    {
        /// <summary>
        /// The source built by sourceFactory is returned through the out parameter along with the
        /// version.
        /// </summary>
        bool TryGetVersion(Func<TSource> sourceFactory, out Version version, out TSource source);
    }
}
