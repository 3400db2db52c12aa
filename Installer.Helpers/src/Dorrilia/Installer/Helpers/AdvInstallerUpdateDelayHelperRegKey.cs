/*
 * Keeps a "not before" date for the next update prompt in the registry as a dd-MM-yyyy string, set
 * three days ahead. TimeToAskAgain returns false while that date is still ahead; otherwise it
 * clears the stored delay and allows asking.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Dorrilia.Installer.Helpers
{
    public class AdvInstallerUpdateDelayHelperRegKey
    {
        private const string UpdateCheckDate = "UpdateCheckDate";

        public static void SetUpdateDelay()
        {
            DateTime value = DateTime.Now.AddDays(3);
            // Only the day is kept, so the date parses back as midnight. A delay set in the
            // afternoon of day D ends at the start of day D+3, a little under three days later.
            string valueString = value.ToString("dd-MM-yyyy");
            AdvInstallerRegistryHelper.SetLocalUserKey(UpdateCheckDate, valueString);
        }

        public static DateTime? GetUpdateDelay()
        {
            try
            {
                if (AdvInstallerRegistryHelper.KeyExists(UpdateCheckDate))
                {
                    return DateTime.ParseExact(AdvInstallerRegistryHelper.GetLocalUserKey(UpdateCheckDate), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        public static void ClearUpdateDelay()
        {
            AdvInstallerRegistryHelper.DeleteKeyAndValues();
        }

        public static bool TimeToAskAgain()
        {
            if (AdvInstallerRegistryHelper.KeyExists(UpdateCheckDate))
            {
                if (GetUpdateDelay() != null)
                {
                    if (GetUpdateDelay() > DateTime.Now)
                    {
                        return false;
                    }
                }
                // Also reached when the stored date cannot be parsed. ClearUpdateDelay deletes the
                // whole application key, so every other value stored there is lost too.
                ClearUpdateDelay();
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
