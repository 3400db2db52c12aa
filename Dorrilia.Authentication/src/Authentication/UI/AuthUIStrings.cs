using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

using Dorrilia.Logging.AddinLogger;

namespace Dorrilia.Authentication.UI
{
    /// <summary>
    /// Localized text for the authentication dialogs, read from the UIStringsRes resources embedded
    /// in this assembly.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class AuthUIStrings
    {
        private static ResourceManager _resManager = null;
        private static readonly AddinLogger Log;
        /// <summary>
        /// The resource manager is built once per application domain, on first access to any
        /// member.
        /// </summary>
        static AuthUIStrings()
        {
            Log = new AddinLogger(typeof(AuthUIStrings));
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            _resManager = new ResourceManager(@"Dorrilia.Authentication.UIStringsRes", thisAssembly);
        }

        /// <summary>
        /// The resource key defaults to the calling property's name, so each property name must
        /// match its resource key exactly.
        /// </summary>
        private static string GetString([CallerMemberName] string stringName = null)
        {
            try
            {
                string val = _resManager.GetString(stringName);
                // A missing or empty resource yields the key itself, so the UI shows the key name
                // rather than a blank label.
                return (string.IsNullOrEmpty(val) ? stringName : val);
            }
            catch (CultureNotFoundException ex)
            {
                // Only culture lookup failures are caught; any other resource error propagates to
                // the caller.
                Log.Error(@"UIStrings.GetString():CultureNotFoundException", ex);
                return stringName;
            }
        }
        #region Common Dialog Button Text
        /// <summary>
        /// Yes dialog button text.
        /// </summary>
        public static string DlgButton_Yes
        {
            get { return GetString("DlgButton_Yes"); }
        }

        /// <summary>
        /// No dialog button text.
        /// </summary>
        public static string DlgButton_No
        {
            get { return GetString("DlgButton_No"); }
        }

        /// <summary>
        /// OK dialog button text.
        /// </summary>
        public static string DlgButton_OK
        {
            get { return GetString("DlgButton_OK"); }
        }

        /// <summary>
        /// Cancel dialog button text.
        /// </summary>
        public static string DlgButton_Cancel
        {
            get { return GetString("DlgButton_Cancel"); }
        }

        /// <summary>
        /// Continue dialog button text.
        /// </summary>
        public static string DlgButton_Continue
        {
            get { return GetString("DlgButton_Continue"); }
        }

        /// <summary>
        /// Previous dialog button text.
        /// </summary>
        public static string DlgButton_Previous
        {
            get { return GetString("DlgButton_Previous"); }
        }

        /// <summary>
        /// Next dialog button text.
        /// </summary>
        public static string DlgButton_Next
        {
            get { return GetString("DlgButton_Next"); }
        }

        /// <summary>
        /// Finish dialog button text.
        /// </summary>
        public static string DlgButton_Finish
        {
            get { return GetString("DlgButton_Finish"); }
        }

        /// <summary>
        /// Close dialog button text.
        /// </summary>
        public static string DlgButton_Close
        {
            get { return GetString("DlgButton_Close"); }
        }

        /// <summary>
        /// Refresh dialog button text.
        /// </summary>
        public static string DlgButton_Refresh
        {
            get { return GetString("DlgButton_Refresh"); }
        }

        /// <summary>
        /// Login dialog button text.
        /// </summary>
        public static string DlgButton_Login
        {
            get { return GetString("DlgButton_Login"); }
        }

        /// <summary>
        /// Make default dialog button text.
        /// </summary>
        public static string DlgButton_MakeDefault
        {
            get { return GetString("DlgButton_MakeDefault"); }
        }
        #endregion

        #region Basic Login Dialogs
        /// <summary>
        /// Login Dialog for Dorrilia Pro
        /// </summary>
        public static string Basic_LoginDlg_Title
        {
            get { return GetString("Basic_LoginDlg_Title"); }
        }
        /// <summary>
        /// Please log in with your credentials
        /// </summary>
        public static string Basic_LoginDlg_LoginHeading
        {
            get { return GetString("Basic_LoginDlg_LoginHeading"); }
        }

        /// <summary>
        /// Login Failed: Invalid Credentials...
        /// </summary>
        public static string Basic_LoginDlg_LoginFailedHeading
        {
            get { return GetString("Basic_LoginDlg_LoginFailedHeading"); }
        }
        /// <summary>
        /// Your Dorrilia username and password are required to login to Dorrilia.
        /// </summary>
        public static string Basic_LoginDlg_LoginPrompt
        {
            get { return GetString("Basic_LoginDlg_LoginPrompt"); }
        }
        /// <summary>
        /// Username
        /// </summary>
        public static string Basic_LoginDlg_UsernameWatermark
        {
            get { return GetString("Basic_LoginDlg_UsernameWatermark"); }
        }
        /// <summary>
        /// Password
        /// </summary>
        public static string Basic_LoginDlg_PasswordWatermark
        {
            get { return GetString("Basic_LoginDlg_PasswordWatermark"); }
        }
        /// <summary>
        /// Forgot Password?
        /// </summary>
        public static string Basic_LoginDlg_ForgotPassword
        {
            get { return GetString("Basic_LoginDlg_ForgotPassword"); }
        }
        #endregion
    }
}
