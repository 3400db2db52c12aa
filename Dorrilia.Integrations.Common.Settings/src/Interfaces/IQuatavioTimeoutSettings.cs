namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Contains settings about potential timeout delays for QUATAVIO operations.
    /// </summary>
    public interface IQuatavioTimeoutSettings
    {
        /// <summary>
        /// Gets the timeout period in minutes.
        /// </summary>
        double QuatavioTimeoutMinutes { get; }

        /// <summary>
        /// Gets the auth token refresh window in minutes.
        /// </summary>
        double RefreshWindowMinutes { get; }
    }
}
