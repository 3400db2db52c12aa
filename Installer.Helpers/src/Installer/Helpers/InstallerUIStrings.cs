/*
 * Serves the installer's user-facing texts, error messages named after updater codes and update
 * prompt labels, as static read-only properties backed by one embedded resource table. The static
 * constructor builds the shared ResourceManager before any property is read. Every getter calls
 * GetString with no argument, so CallerMemberName passes the property's own name as the resource
 * key and the text for the current UI culture is returned. When the entry is missing or empty, or
 * the culture lookup throws CultureNotFoundException, the key itself is returned, so the property
 * name shows instead of blank text.
 */
using log4net;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Installer.Helpers
{
    [ExcludeFromCodeCoverage]
    public static class InstallerUIStrings
    {

        //Holds the string manager object
        private static ResourceManager _resManager = null;
        /// <summary>
        /// Used only to record culture lookup failures in GetString.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstallerUIStrings));

        #region Constructor
        /// <summary>
        /// Runs once, before the first member of the class is used, so GetString can rely on
        /// _resManager being set.
        /// </summary>
        static InstallerUIStrings()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The base name must match the embedded resource name in this assembly, namespace plus
            // resource file name; a mismatch is not noticed here but only when GetString first
            // looks up a key.
            _resManager = new ResourceManager("Installer.Helpers.InstallerStringsRes", executingAssembly);
        }
        #endregion //Constructor

        #region Private Methods

        /// <summary>
        /// Helper function to return the proper resource based on the language id
        /// and string name.
        /// </summary>
        private static string GetString(
            [CallerMemberName] string stringName = null
        )
        {
            // Only CultureNotFoundException is caught; any other exception from the lookup reaches
            // the caller of the property.
            try
            {
                // Looks up stringName under the current UI culture, falling back through parent
                // cultures to the neutral resources.
                var text = _resManager.GetString(stringName);
                // A null or empty result falls back to the key; for example, a missing
                // Installer_Day entry makes the Installer_Day property return the text
                // "Installer_Day".
                return string.IsNullOrEmpty(text) ? stringName : text;
            }
            catch (CultureNotFoundException ex)
            {
                // Logged at Info level and answered with the key, the same fallback as a missing
                // entry.
                Log.Info("InstallerUIStrings.GetString():CultureNotFoundException", ex);
                return stringName;
            }
        }
        #endregion //Private Methods

        #region Public Access Properties

        /// <summary>
        /// Each property name is also its resource key, so renaming a property changes the key
        /// looked up and the resource entry must be renamed with it.
        /// </summary>
        public static string AdvErr_0x0
        {
            get { return (GetString()); }
        }
        /// <summary>
        /// The AdvErr_ properties hold one message per updater error code plus AdvErr_Unknown; the
        /// hexadecimal part of each name is part of its key.
        /// </summary>
        public static string AdvErr_0xE0000011
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000019
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE000001A
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000028
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000001
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000002
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000003
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000004
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000005
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000006
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000007
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE000000E
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000014
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000018
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000027
        {
            get { return (GetString()); }
        }
        public static string AdvErr_0xE0000029
        {
            get { return (GetString()); }
        }
        public static string AdvErr_Unknown
        {
            get { return (GetString()); }
        }
        /// <summary>
        /// The Installer_ properties hold the update prompt, progress and reminder texts.
        /// </summary>
        public static string Installer_Updater
        {
            get { return (GetString()); }
        }
        public static string Installer_QuestionInstall
        {
            get { return (GetString()); }
        }
        public static string Installer_QuestionAvailable
        {
            get { return (GetString()); }
        }
        public static string Installer_PathWrong
        {
            get { return (GetString()); }
        }
        public static string Installer_DownloadStarted
        {
            get { return (GetString()); }
        }
        public static string Installer_Downloading
        {
            get { return (GetString()); }
        }
        public static string Installer_Download
        {
            get { return (GetString()); }
        }
        public static string Installer_Critical_Install
        {
            get { return (GetString()); }
        }
        public static string Installer_NoUpdates
        {
            get { return (GetString()); }
        }
        public static string Installer_DelayMessage
        {
            get { return (GetString()); }
        }
        public static string Installer_Day
        {
            get { return (GetString()); }
        }
        public static string Installer_Days
        {
            get { return (GetString()); }
        }
        public static string Installer_Week
        {
            get { return (GetString()); }
        }
        public static string Installer_Month
        {
            get { return (GetString()); }
        }
        public static string Installer_Never
        {
            get { return (GetString()); }
        }
        public static string Installer_SelectDay
        {
            get { return (GetString()); }
        }
        public static string Installer_InstallNow
        {
            get { return (GetString()); }
        }
        public static string Installer_UpdatesAvailable
        {
            get { return (GetString()); }
        }
        public static string Installer_Remind
        {
            get { return (GetString()); }
        }
        /// <summary>
        /// The two fragments are separate entries that are read on their own; how they are joined
        /// is left to the caller.
        /// </summary>
        public static string Installer_UpdatesAvailable_Fragment_1
        {
            get { return (GetString()); }
        }
        public static string Installer_UpdatesAvailable_Fragment_2
        {
            get { return (GetString()); }
        }

        #endregion //Public Access Properties

    }
}
