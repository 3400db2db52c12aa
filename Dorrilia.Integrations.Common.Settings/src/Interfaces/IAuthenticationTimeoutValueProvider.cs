using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IAuthenticationTimeoutValueProvider
    {
        /// <summary>
        /// Both values come back as TimeSpan, while IQuatavioTimeoutSettings stores minutes as doubles.
        /// </summary>
        TimeSpan GetQuatavioTimeout();
        TimeSpan GetRefreshWindow();
    }
}
