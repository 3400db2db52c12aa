using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Authentication.Interfaces
{
    /// <summary>
    /// Exposes only the user, read-only (public: Dorrilia.Plugins.Excel.GUI's login view models implement it too).
    /// </summary>
    public interface IUserLoginViewModel
    {
        User User { get; }
    }
}
