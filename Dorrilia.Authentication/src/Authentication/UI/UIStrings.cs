/*
 * Gives localized UI text through static properties. Each getter passes its own name to GetString,
 * which looks that name up in the resource set embedded in this assembly. The static constructor
 * runs before the first property is read and creates the logger and the ResourceManager.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.Authentication.UI
{
    [ExcludeFromCodeCoverage]
    public static class UIStrings
    {
        private static readonly ILoggingProxy _log;
        private static ResourceManager _resManager;

        static UIStrings()
        {
            _log = new LoggingFactory<LoggingProxy>().Create();

            Assembly a = Assembly.GetExecutingAssembly();
            _resManager = new ResourceManager(@"Dorrilia.Authentication.UIStringsRes", a);
        }

        /// <summary>
        /// The compiler fills in stringName with the name of the calling property. For example,
        /// DlgButton_OK's getter looks up "DlgButton_OK"; if no entry exists or the entry is empty,
        /// the text "DlgButton_OK" itself is returned, so the UI shows the key instead of a blank.
        /// </summary>
        private static string GetString([CallerMemberName]string stringName = null)
        {
            try
            {
                string res = _resManager.GetString(stringName);
                return string.IsNullOrEmpty(res) ? stringName : res;
            }
            catch (System.Globalization.CultureNotFoundException e)
            {
                _log.Error("UIStrings.GetString():CultureNotFoundException", e);
                // Only CultureNotFoundException is caught here. Other exceptions, such as
                // MissingManifestResourceException when no resource set can be found, pass up to
                // the caller.
                return stringName;
            }
        }

        #region DLG BUTTONS
        /// <summary>
        /// Resource keys must match property names exactly, because renaming a property silently
        /// changes the key it looks up.
        /// </summary>
        public static string DlgButton_Yes { get { return GetString(); } }
        public static string DlgButton_No { get { return GetString(); } }
        public static string DlgButton_OK { get { return GetString(); } }
        public static string DlgButton_Cancel { get { return GetString(); } }
        public static string DlgButton_Continue { get { return GetString(); } }

        public static string DlgButton_Previous { get { return GetString(); } }
        public static string DlgButton_Next { get { return GetString(); } }
        public static string DlgButton_Finish { get { return GetString(); } }
        public static string DlgButton_Close { get { return GetString(); } }
        public static string DlgButton_Refresh { get { return GetString(); } }
        public static string DlgButton_Login { get { return GetString(); } }
        public static string DlgButton_MakeDefault { get { return GetString(); } }
        #endregion DLG BUTTONS

        #region Basic_LoginDlg
        public static string Basic_LoginDlg_Title { get { return GetString(); } }
        public static string Basic_LoginDlg_LoginHeading { get { return GetString(); } }
        public static string Basic_LoginDlg_LoginFailedHeading { get { return GetString(); } }
        public static string Basic_LoginDlg_LoginPrompt { get { return GetString(); } }
        public static string Basic_LoginDlg_UsernameWatermark { get { return GetString(); } }
        public static string Basic_LoginDlg_PasswordWatermark { get { return GetString(); } }
        public static string Basic_LoginDlg_ForgotPassword { get { return GetString(); } }
        #endregion
    }
}
