using System;
using Microsoft.Win32;

namespace Installer.Helpers
{
    public class AdvInstallerRegistryHelper
    {
        // Key names
        private const string keySoftware = "SOFTWARE";
        private const string keyDorrilia = "Dorrilia";
        private const string keyApplication = "ExcelAddin";

        // Simply set whatever you need here
        public static void SetLocalUserKey(string ValueName, string Value)
        {
            if (!String.IsNullOrEmpty(ValueName))
            {
                // Registry.CurrentUser converts to its root name here, which Registry.SetValue
                // needs. SetValue creates the key if it is missing.
                var path = Registry.CurrentUser + "\\" + keySoftware + "\\" + keyDorrilia + "\\" + keyApplication;
                Registry.SetValue(path, ValueName, Value, RegistryValueKind.String);
            }
        }


        // Simply get whatever you need here
        public static string GetLocalUserKey(string ValueName)
        {
            string value = null;
            if (!String.IsNullOrEmpty(ValueName))
            {
                var path = Registry.CurrentUser + "\\" + keySoftware + "\\" + keyDorrilia + "\\" + keyApplication;
                // Returns null when the key or the value is missing.
                value = Registry.GetValue(path, ValueName, null)?.ToString();
            }
            return value;
        }
        
        // Simply check if it exists
        public static bool KeyExists(string ValueName)
        {
            try
            {
                // An empty value counts as absent, as does any read error.
                if (!String.IsNullOrEmpty(GetLocalUserKey(ValueName)))
                    return true;
            }
            catch { } // This is right here, just to have no exceptions

            return false;
        }

        // If requested
        public static void DeleteKeyAndValues()
        {
            try
            {
                var fullKeyPath = keySoftware + "\\" + keyDorrilia;
                // Opened writable because the subkey is deleted through it. A missing parent makes
                // this throw, and the catch below swallows it.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(fullKeyPath, true))
                {
                    // This is the line doing the deal
                    key.DeleteSubKeyTree(keyApplication, false);
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }
        
    }
}
