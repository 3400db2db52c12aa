using System;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Interface for checker of versions.
    /// </summary>
    public interface IApplicationVersionChecker
    {
        /// <summary>
        /// Gets whether the version is still valid.
        /// </summary>
        /// <param name="version">Version to be checked.</param>
        Task<bool> IsVersionValid(Version version);

        /// <summary>
        /// Gets whether the version is deprecated.
        /// </summary>
        /// <param name="version">Version to be checked.</param>
        Task<bool> IsVersionDeprecated(Version version);

        /// <summary>
        /// Gets whether the version is end of its life cycle.
        /// </summary>
        /// <param name="version">Version to be checked.</param>
        Task<bool> IsVersionEol(Version version);

        /// <summary>
        /// Gets whether the version is supported.
        /// </summary>
        /// <param name="version">Version to be checked.</param>
        Task<bool> IsVersionSupported(Version version);

        /// <summary>
        /// Gets a message associated with the version.
        /// </summary>
        /// <param name="version">Version to be checked for messages.</param>
        Task<string> GetVersionMessage(Version version);

        /// <summary>
        /// Gets expiration date of the version.
        /// </summary>
        /// <param name="version">The version to be checked for the expiration.</param>
        Task<DateTime?> GetVersionExpiration(Version version);
    }
}
