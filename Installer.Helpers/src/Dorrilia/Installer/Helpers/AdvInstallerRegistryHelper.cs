/*
 * Stores named string values in one fixed per-user key built from three constants. KeyExists turns
 * any read failure into false, and DeleteKeyAndValues removes the application key together with
 * every value in it.
 */
using System;
using Microsoft.Win32;

namespace Dorrilia.Installer.Helpers
{
    /// <summary>
    /// Reads and writes string values under HKEY_CURRENT_USER\SOFTWARE\Dorrilia\ExcelAddin.
    /// </summary>
    public class AdvInstallerRegistryHelper
    {
        private const string keySoftware = "SOFTWARE";
        private const string keyDorrilia = "Dorrilia";
        private const string keyApplication = "ExcelAddin";

        public static void SetLocalUserKey(string ValueName, string Value)
        {
            if (!string.IsNullOrEmpty(ValueName))
            {
                // Registry.SetValue creates any missing keys along the path; a null or empty value
                // name is ignored without error.
                Registry.SetValue(Registry.CurrentUser + @"\" + keySoftware + @"\" + keyDorrilia + @"\" + keyApplication, ValueName, Value, RegistryValueKind.String);
            }
        }

        public static string GetLocalUserKey(string ValueName)
        {
            string Result = null;
            if (!string.IsNullOrEmpty(ValueName))
            {
                // GetValue returns null for a missing key or value, so ToString throws here, and
                // callers such as KeyExists must catch it.
                Result = Registry.GetValue(Registry.CurrentUser + @"\" + keySoftware + @"\" + keyDorrilia + @"\" + keyApplication, ValueName, null).ToString();
            }
            return Result;
        }

        public static bool KeyExists(string ValueName)
        {
            try
            {
                // A stored empty string counts as not existing.
                return !string.IsNullOrEmpty(GetLocalUserKey(ValueName));
            }
            catch
            {
            }

            return false;
        }


        public static void DeleteKeyAndValues()
        {
            try
            {
                string keypath = $"SOFTWARE\\{keyDorrilia}";

                // Only the parent Dorrilia key is opened for writing, because a subkey is deleted
                // through its parent.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keypath, true))
                {
                    // The false argument stops an exception when the subkey is already gone; a
                    // missing Dorrilia key throws here and is swallowed by the catch.
                    key.DeleteSubKeyTree(keyApplication, false);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
