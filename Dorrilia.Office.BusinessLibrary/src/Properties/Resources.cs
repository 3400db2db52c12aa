/*
 * Supplies the business library's user-facing text as fixed string properties. Each login
 * validation outcome gets a title and a message, credential and server errors get messages, and
 * SSOAddressMap maps environment names to service and sign-in addresses.
 */
namespace Dorrilia.Office.BusinessLibrary.Properties
{
    /// <summary>
    /// The library's strings (its .resx is not in the tree).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Message for the case where the credentials raised no validation failure, so there is
        /// nothing to show.
        /// </summary>
        internal static string AuthenticationCredentialsError => "The credentials passed validation, so there is no validation failure to show.";
        /// <summary>
        /// Ends with a colon and a space, so a caller can append the server's unexpected result
        /// straight after it.
        /// </summary>
        internal static string AuthenticationServerFailure => "Unexpected result from the authentication server: ";
        /// <summary>
        /// Each string ending in Title pairs with the message of the same name without that suffix;
        /// for example, LoginValidationTimeoutTitle goes with LoginValidationTimeout.
        /// </summary>
        internal static string LoginValidationBadRequest => "Your session has expired. Please sign in again.";
        internal static string LoginValidationBadRequestTitle => "Session expired";
        internal static string LoginValidationBadResult => "The server could not sign you in. Please try again later.";
        internal static string LoginValidationBadResultTitle => "Sign in failed";
        internal static string LoginValidationIncorrectCredentials => "The email address or password is incorrect.";
        internal static string LoginValidationIncorrectCredentialsTitle => "Incorrect credentials";
        internal static string LoginValidationInvalidUserName => "Please enter a valid email address.";
        internal static string LoginValidationInvalidUserNameTitle => "Invalid email address";
        internal static string LoginValidationInvalidUserNamePassword => "Please enter a valid email address and password.";
        internal static string LoginValidationInvalidUserNamePasswordTitle => "Invalid email address and password";
        internal static string LoginValidationInvalidUserPassword => "Please enter your password.";
        internal static string LoginValidationInvalidUserPasswordTitle => "Invalid password";
        internal static string LoginValidationNoNetwork => "No network connection is available.";
        internal static string LoginValidationNoNetworkTitle => "No network";
        internal static string LoginValidationTimeout => "The server did not answer in time. Please try again.";
        internal static string LoginValidationTimeoutTitle => "Timed out";
        /// <summary>Lines of "name api-address sso-address-pattern"; lines starting with # are comments.</summary>
        internal static string SSOAddressMap => "# name api sso-pattern\nProduction https://api.vendor.example/ sso.vendor.example\nUAT https://api-uat.vendor.example/ sso-uat.vendor.example";
    }
}
