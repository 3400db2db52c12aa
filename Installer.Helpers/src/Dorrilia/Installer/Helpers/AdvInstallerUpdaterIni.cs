/*
 * Reads updater.ini beside the assembly from its "General" section with GetPrivateProfileString,
 * copying each non-empty setting into a read-only property once in the constructor. The last path
 * segment of the update URL then gives the updates list file name. With ".txt" turned into ".aiu",
 * it also gives the descriptor name that AreUpdatesAlreadyDownloaded looks for in the downloads
 * folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorrilia.Installer.Helpers
{
    public class AdvInstallerUpdaterIni
    {
        private readonly string iniPath;

        public AdvInstallerUpdaterIni(Assembly assemblyInfo)
        {
            Uri uri = new Uri(assemblyInfo.CodeBase);
            updaterLocation = Path.GetDirectoryName(uri.LocalPath);
            iniPath = Path.Combine(updaterLocation, "updater.ini");

            if (KeyExists("AppDir"))
            {
                appDir = Read("AppDir");
            }
            if (KeyExists("ApplicationName"))
            {
                applicationName = Read("ApplicationName");
            }
            if (KeyExists("ApplicationVersion"))
            {
                applicationVersion = Read("ApplicationVersion");
            }
            if (KeyExists("CompanyName"))
            {
                companyName = Read("CompanyName");
            }
            if (KeyExists("DownloadsFolder"))
            {
                downloadsFolder = Read("DownloadsFolder");
            }
            if (KeyExists("ID"))
            {
                ID = Read("ID");
            }
            if (KeyExists("URL"))
            {
                url = Read("URL");
            }

            // Must run after URL is read, because it works from the url value just stored.
            SetFileName(url);
        }

        public string updaterLocation { get; }

        public string appDir { get; }
        public string ID { get; }

        public string applicationName { get; }

        public string companyName { get; }

        public string applicationVersion { get; }

        public string downloadsFolder { get; }

        public string url { get; }

        public string updatesFileName { get; set; }

        public string aiuFileName { get; set; }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key,
            string Default, StringBuilder RetVal, int Size, string FilePath);

        /// <summary>
        /// Example: "a/b/updates.txt" gives updates.txt and updates.aiu. Replace changes every
        /// ".txt" in the segment; a URL ending in "/" leaves both names empty, and a missing URL
        /// leaves both null.
        /// </summary>
        private void SetFileName(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                string[] urlsplit = url.Split('/');
                updatesFileName = urlsplit[urlsplit.Length - 1];
                aiuFileName = urlsplit[urlsplit.Length - 1].Replace(".txt", ".aiu");
            }
        }

        public string Read(string Key, string Section = "General")
        {
            StringBuilder RetVal = new StringBuilder(255);
            // Same lookup as AdvInstallerUpdaterAIU.Read: missing entries give "", and values over
            // 254 characters are cut short.
            GetPrivateProfileString(Section ?? "updater.exe", Key, "", RetVal, 255, iniPath);
            return RetVal.ToString();
        }

        public bool KeyExists(string Key, string Section = "General")
        {
            return Read(Key, Section).Length > 0;
        }
    }
}
