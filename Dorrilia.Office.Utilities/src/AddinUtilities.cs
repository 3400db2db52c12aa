/*
 * Supports Office add-in update and install checks. GetExecutingAddin names the host from the
 * current process name. GetServerVersion maps a service location to an update server, downloads a
 * text file only after InternetConnectionHelper reports a connection, and pulls out the
 * ProductVersion value. ValidateCurrentVersionAgainstServer then compares that value with the
 * installed version. CheckPerUserInstall and CheckAllUserInstall read the Office Addins registry
 * keys under the user and machine hives; the install check and the version check are independent
 * of each other.
 */
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Net;

namespace Dorrilia.Office.Utilities
{
    public class AddinUtilities
    {
        /// <summary>
        /// Update server base addresses with no trailing slash, so GetServerVersion can append a
        /// path that starts with a slash.
        /// </summary>
        private static string DEFAULT_SERVICE_LOCATION = "https://sdp.vendor.example";
        private static string UAT_SERVICE_LOCATION = "https://sdp-uat.vendor.example";
        private static ILoggingProxy _log = new LoggingFactory<AddinUtilities>().Create();

        /// <summary>Gets the currently executing addin name.</summary>
        public static string GetExecutingAddin()
        {
            string result = string.Empty;
            // Lowercasing makes the match case-insensitive, so a process named "WINWORD" becomes
            // "winword" and yields "Word Add-in"; any other host returns an empty string.
            string componentName = Process.GetCurrentProcess().ProcessName.ToLowerInvariant();
            switch (componentName)
            {
                case "excel":
                    result = "Excel Add-in";
                    break;
                case "powerpnt":
                    result = "PowerPoint Add-in";
                    break;
                case "winword":
                    result = "Word Add-in";
                    break;
                case "outlook":
                    result = "Outlook Add-in";
                    break;
            }

            return result;
        }

        /// <summary>Validates installed add-in version against the server.</summary>
        public static bool ValidateCurrentVersionAgainstServer(string currentVersionString, string serverVersionString)
        {
            _log.Info("Validating current version against the server...");

            _log.Info($"Current Version: {currentVersionString}");
            _log.Info($"Server Version: {serverVersionString}");
            // Both strings must parse as System.Version; if either fails, the result is false and
            // nothing is compared.
            if (Version.TryParse(currentVersionString, out Version currentVersion) && Version.TryParse(serverVersionString, out Version serverVersion))
            {
                int compareResult = serverVersion.CompareTo(currentVersion);
                if (compareResult > 0)
                    _log.Info("Installed version is behind the available server version");
                // Returns true when the server version is equal to or older than the installed
                // one. For example, current 1.2.0 and server 1.3.0 gives a compare result of 1,
                // which logs "behind" and returns false.
                return (compareResult < 1);
            }
            return false;
        }

        /// <summary>Gets the add-in version available on the server.</summary>
        public static string GetServerVersion(string addin, string serviceLocation, string productName)
        {
            // Builds the update file path from the mapped server, the product folder and the
            // add-in name.
            var updateLocation = $"{GetServerLocation(serviceLocation)}/add-ins/{productName}/updates/{addin}.Updates.txt";
            _log.Info($"Getting add-in version available on the server: {updateLocation}");

            try
            {
                // Without a connection the download is skipped, and the method falls through to
                // the final log line and returns an empty string.
                if (InternetConnectionHelper.CheckForInternetConnection())
                {
                    using (var client = new WebClient())
                    {
                        var updates = client.DownloadString(updateLocation);
                        if (string.IsNullOrWhiteSpace(updates))
                        {
                            _log.Info("Failed to get the product version from server");
                            return string.Empty;
                        }

                        // Lines are split on Environment.NewLine and blank lines are dropped; the
                        // first line that starts with ProductVersion decides the result.
                        string[] splitStrings = updates.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string setupString in splitStrings)
                        {
                            if (setupString.StartsWith("ProductVersion"))
                            {
                                // Product version
                                var indexOfEquals = setupString.IndexOf("=", StringComparison.Ordinal) + 1;
                                var valueLength = setupString.Length - indexOfEquals;
                                return setupString.Substring(indexOfEquals, valueLength).Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Download and parsing errors are only logged, and the caller receives an empty
                // string.
                _log.Info($"Failed to check server version: {ex}");
            }

            _log.Info("Unable to determine addin server version");
            return string.Empty;
        }
        /// <summary>Check if the addin is installed based on Local per user settings.</summary>
        public static bool CheckPerUserInstall(RegistryView registryView, string addinType, string addinFullName)
        {
            bool result = false;
            using (var theKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView))
            {
                try
                {
                    // The registry path is
                    // SOFTWARE\Microsoft\Office\{addinType}\Addins\{addinFullName}.
                    string tempPath = string.Format("SOFTWARE\\Microsoft\\Office\\{0}\\Addins\\{1}", addinType, addinFullName);
                    Trace.WriteLine($"Checking registry key: {tempPath}");
                    using (var restKey = theKey.OpenSubKey(tempPath, true))
                    {
                        // A key that exists counts as installed only if it also holds a Manifest
                        // value; any exception while opening it leaves the result false.
                        if (restKey != null)
                            result = restKey.GetValue("Manifest") != null;
                    }
                }
                catch
                {
                    Trace.WriteLine("No addin found in CurrentUser hive");
                }
            }

            return result;
        }

        /// <summary>Check if the addin is installed based on local machine for all users settings.</summary>
        public static bool CheckAllUserInstall(RegistryView registryView, string addinType, string addinFullName)
        {
            bool result = false;
            using (var theKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                try
                {
                    string tempPath = string.Format("SOFTWARE\\Microsoft\\Office\\{0}\\Addins\\{1}", addinType, addinFullName);
                    Trace.WriteLine($"Checking registry key: {tempPath}");
                    // This key is opened read-only, in the same hive view chosen by registryView.
                    using (var restKey = theKey.OpenSubKey(tempPath, false))
                    {
                        if (restKey != null)
                            result = restKey.GetValue("Manifest") != null;
                    }
                }
                catch
                {
                    Trace.WriteLine("No addin found in LocalMachine hive");
                }
            }

            return result;
        }

        private static string GetServerLocation(string serviceLocation)
        {
            // Matching uses exact strings, trailing slash included. The UAT API location maps to
            // the UAT server, and every other value, null included, falls back to the default
            // server.
            switch (serviceLocation)
            {
                case "https://api.vendor.example/":
                    return DEFAULT_SERVICE_LOCATION;
                case "https://api-uat.vendor.example/":
                    return UAT_SERVICE_LOCATION;
                default:
                    return DEFAULT_SERVICE_LOCATION;
            }
        }
    }
}
