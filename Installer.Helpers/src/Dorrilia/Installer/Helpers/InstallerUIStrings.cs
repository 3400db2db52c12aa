/*
 * Exposes the installer's user-facing text as static properties, each fetching the resource entry
 * named after the property from one shared ResourceManager created in the static constructor. A
 * missing or empty entry, or a CultureNotFoundException, yields the key name itself rather than
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Dorrilia.Logging.AddinLogger;

namespace Dorrilia.Installer.Helpers
{
    [ExcludeFromCodeCoverage]
    public static class InstallerUIStrings
    {
        #region private fields
        private static ResourceManager _resManager = null;
        private static readonly AddinLogger Log = new AddinLogger(typeof(InstallerUIStrings));
        #endregion

        #region private methods
        /// <summary>
        /// The runtime runs this once, before any member is first used, so _resManager is ready
        /// before any property reads it. The base name must match the embedded resource's name in
        /// this assembly.
        /// </summary>
        static InstallerUIStrings()
        {

            var s = Assembly.GetExecutingAssembly();
            _resManager = new ResourceManager("Dorrilia.Installer.Helpers.InstallerStringsRes", s);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so reading AdvErr_Unknown looks
        /// up the key "AdvErr_Unknown". Renaming a property therefore changes the resource key it
        /// reads.
        /// </summary>
        private static string GetString([CallerMemberName] string stringName = null)
        {
            try
            {
                var ret = _resManager.GetString(stringName);
                // Falling back to the key means the UI shows a readable identifier instead of a
                // blank.
                return string.IsNullOrEmpty(ret) ? stringName : ret;
            }
            catch (System.Globalization.CultureNotFoundException cnfe)
            {
                // Only culture lookup failures are caught here; they are logged and the key is
                // returned.
                Log.Info("InstallerUIStrings.GetString():CultureNotFoundException" + cnfe.Message);
                return stringName;
            }
        }
        #endregion

        /// <summary>
        /// Each property name doubles as its resource key. To add a string, add a resource entry
        /// and a property with the same name.
        /// </summary>
        public static string AdvErr_0x0 => GetString();
        public static string AdvErr_0xE0000011 => GetString();
        public static string AdvErr_0xE0000019 => GetString();
        public static string AdvErr_0xE000001A => GetString();
        public static string AdvErr_0xE0000028 => GetString();
        public static string AdvErr_0xE0000001 => GetString();
        public static string AdvErr_0xE0000002 => GetString();
        public static string AdvErr_0xE0000003 => GetString();
        public static string AdvErr_0xE0000004 => GetString();
        public static string AdvErr_0xE0000005 => GetString();
        public static string AdvErr_0xE0000006 => GetString();
        public static string AdvErr_0xE0000007 => GetString();
        public static string AdvErr_0xE000000E => GetString();
        public static string AdvErr_0xE0000014 => GetString();
        public static string AdvErr_0xE0000018 => GetString();
        public static string AdvErr_0xE0000027 => GetString();
        public static string AdvErr_0xE0000029 => GetString();
        public static string AdvErr_Unknown => GetString();

        public static string Installer_Updater => GetString();
        public static string Installer_QuestionInstall => GetString();
        public static string Installer_QuestionAvailable => GetString();
        public static string Installer_PathWrong => GetString();
        public static string Installer_DownloadStarted => GetString();
        public static string Installer_Downloading => GetString();
        public static string Installer_Critical_Install => GetString();
        public static string Installer_NoUpdates => GetString();

    }
}
