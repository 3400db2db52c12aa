using System;
using System.Globalization;

namespace Installer.Helpers
{
    // Keeps track of how long user wants to skip auto update
    public class AdvInstallerUpdateDelayHelperRegKey
    {
        private const string UpdateCheckDate = "UpdateCheckDate";

        // Set delay
        public static void SetUpdateDelay()
        {
            // The delay is always three days from now, whichever choice the user made.
            var dayOfUpdate = DateTime.Now.AddDays(3);
            // Only the date is kept, so the delay ends at midnight. Postponed Monday 15:00, it
            // stores Thursday and asks again from Thursday 00:00.
            var nextUpdateDay = dayOfUpdate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            AdvInstallerRegistryHelper.SetLocalUserKey(UpdateCheckDate, nextUpdateDay);
        }

        // Returns delay in case key exists
        public static DateTime? GetUpdateDelay()
        {
            try
            {
                if (AdvInstallerRegistryHelper.KeyExists(UpdateCheckDate))
                {
                    // Format and culture must match what SetUpdateDelay writes. A malformed value
                    // throws and ends up as null.
                    var date = DateTime.ParseExact(AdvInstallerRegistryHelper.GetLocalUserKey(UpdateCheckDate), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    return date;
                }

                return null;
            }
            catch (Exception)
            {
                // In case there is no key
                return null;
            }
        }

        // Delay no more.  Time to ask again :)
        public static void ClearUpdateDelay()
        {
            // Removes the whole application key, not just the date value, so any other values
            // stored there go too.
            AdvInstallerRegistryHelper.DeleteKeyAndValues();
        }

        // Returns true if there's no delay
        public static bool TimeToAskAgain()
        {
            if (AdvInstallerRegistryHelper.KeyExists(UpdateCheckDate))
            {
                var delayDate = GetUpdateDelay();
                if (delayDate != null)
                {
                    if (delayDate > DateTime.Now)
                        return false; // No, it is not time yet
                }

                // An unreadable or expired date is removed, so the next check sees no key.
                ClearUpdateDelay();
            }

            return true; // In other cases this is correct return
        }

    }
}
