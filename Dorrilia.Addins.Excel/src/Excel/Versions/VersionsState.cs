/*
 * Holds the add-in's version string, built once from the assembly version, and a reducer that
 * never changes it.
 */
using System.Reflection;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Versions
{
    /// <summary>
    /// The add-in's own version, as the about box and the action log show it.
    /// </summary>
    public class VersionsState
    {
        public VersionsState(string addinVersion)
        {
            AddinVersion = addinVersion;
        }

        public string AddinVersion { get; }
    }

    public static class VersionsReducers
    {
        public static VersionsState InitialVersionsState = new VersionsState(VersioningHelper.Instance.FullVersion);

        /// <summary>
        /// The action is ignored: a null state becomes InitialVersionsState, and any other state is
        /// returned as it is.
        /// </summary>
        public static Reducer<VersionsState> VersionsReducer = (previousState, action) => previousState ?? InitialVersionsState;
    }
}

namespace Dorrilia.Addins.Excel
{
    public class VersioningHelper
    {
        public static VersioningHelper Instance { get; } = new VersioningHelper();

        /// <summary>
        /// Version.ToString() on an assembly version gives four numbers, for example 1.4.0.0.
        /// </summary>
        public string FullVersion => typeof(VersioningHelper).Assembly.GetName().Version.ToString();
    }
}
