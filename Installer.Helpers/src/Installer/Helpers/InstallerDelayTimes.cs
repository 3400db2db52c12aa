/*
 * Supplies the fixed set of postpone choices for an installer prompt, each pairing a day count
 * with a localized label built from InstallerUIStrings.
 */
using System.Collections.Generic;

namespace Installer.Helpers
{
    public class DelayTime
    {
        public int DelayDays { get; private set; }
        public string DelayDisplay { get; private set; }

        public DelayTime(int days, string display)
        {
            this.DelayDays = days;
            this.DelayDisplay = display;
        }
    }

    public static class InstallerDelayTimes
    {
        public static List<DelayTime> GetDelayTimes()
        {
            // A new list is built on each call, in display order: the 0 entry carries the
            // select-a-day prompt text, other counts are joined with the singular or plural unit,
            // and 9001 days is paired with the Never label.
            return new List<DelayTime>
            {
                new DelayTime(0, InstallerUIStrings.Installer_SelectDay),
                new DelayTime(1, "1" + " " + InstallerUIStrings.Installer_Day),
                new DelayTime(2, "2" + " " + InstallerUIStrings.Installer_Days),
                new DelayTime(3, "3" + " " + InstallerUIStrings.Installer_Days),
                new DelayTime(4, "4" + " " + InstallerUIStrings.Installer_Days),
                new DelayTime(5, "5" + " " + InstallerUIStrings.Installer_Days),
                new DelayTime(7, "1" + " " + InstallerUIStrings.Installer_Week),
                new DelayTime(30, "1" + " " + InstallerUIStrings.Installer_Month),
                new DelayTime(9001, InstallerUIStrings.Installer_Never)
            };
     
        }
    }
}
