/*
 * Support levels an application version can have; Unknown is zero.
 */
namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public enum ApplicationVersionSupportLevel
    {
        Supported = 1,
        Deprecated = 2,
        EndOfLife = 4,
        Unknown = 0
    }
}
