/*
 * Checks the running application's version and exposes it, its version checker and whether updates
 * can be performed.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationVersionController
    {
        void CheckApplicationVersion();
        System.Version CurrentApplicationVersion();
        IApplicationVersionChecker CurrentApplicationVersionChecker();
        bool CanPerformUpdates { get; }
    }
}
