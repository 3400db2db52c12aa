/*
 * Supplies two TimeSpan durations: the Quatavio timeout and a refresh window.
 */
using System;

namespace Dorrilia.Plugins.Business.Interfaces
{
    public interface IAuthenticationTimeoutValueProvider
    {
        TimeSpan GetQuatavioTimeout();
        TimeSpan GetRefreshWindow();
    }
}
