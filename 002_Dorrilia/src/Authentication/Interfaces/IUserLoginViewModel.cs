using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Authentication.Interfaces
{
    /// <summary>
    /// Internal to this assembly; it exposes only the user, read-only.
    /// </summary>
    interface IUserLoginViewModel
    {
        User User { get; }
    }
}
