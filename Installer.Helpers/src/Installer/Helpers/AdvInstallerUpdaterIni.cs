/*
 * Loads the General section of updater.ini, found in the executing assembly's directory, into
 * properties when the object is constructed, using the Win32 profile-string reader. The file's
 * existence is checked only once, and when the file is absent every property stays null. After
 * reading URL, the constructor derives the updates file name and the matching .aiu name from it,
 * so those two names depend on URL being read first.
 */
using Installer.Helpers.Interfaces;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Installer.Helpers
{
    public class AdvInstallerUpdaterIni : IAdvInstallerUpdaterIni
    {
        #region Fields
        /// <summary>
        /// Captured once in the constructor; HasIniFile does not check the disk again later.
        /// </summary>
        bool _hasIniFile;
        string iniPath;
        /// <summary>
        /// Custom API method for handling attributes from INI file...
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);
        #endregion

        #region Properties
        public string updaterLocation { get; }
        public string appDir { get; }
        public string ID { get; }
        public string applicationName { get; }
        public string companyName { get; }
        public string applicationVersion { get; }
        public string downloadsFolder { get; }
        public string url { get; }
        /// <summary>
        /// Unlike the values read from the ini file, these two names have public setters, so
        /// callers can replace the names derived from URL.
        /// </summary>
        public string updatesFileName { get;set; }

        public string aiuFileName { get; set; }

        #endregion

        #region Constructors
        public AdvInstallerUpdaterIni()
        {
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            updaterLocation = Path.GetDirectoryName(uri.LocalPath);
            iniPath = Path.Combine(updaterLocation, "updater.ini");
            _hasIniFile = File.Exists(iniPath);
            if (HasIniFile)
            {
                if (KeyExists("AppDir", "General"))
                {
                    appDir = Read("AppDir", "General");
                }
                if (KeyExists("ApplicationName", "General"))
                {
                    applicationName = Read("ApplicationName", "General");
                }
                if (KeyExists("ApplicationVersion", "General"))
                {
                    applicationVersion = Read("ApplicationVersion", "General");
                }
                if (KeyExists("CompanyName", "General"))
                {
                    companyName = Read("CompanyName", "General");
                }
                if (KeyExists("DownloadsFolder", "General"))
                {
                    downloadsFolder = Read("DownloadsFolder", "General");
                }
                if (KeyExists("ID", "General"))
                {
                    ID = Read("ID", "General");
                }
                if (KeyExists("URL", "General"))
                {
                    url = Read("URL", "General");
                }
                // Runs even when URL was missing; in that case SetFileName leaves both names null.
                SetFileName(url);
            }
        }
        #endregion

        /// <summary>
        /// Obtaining(guessing) exact aiuFileName, will be use later for comparing file from the link with server e.g.: Q.ELT_0_8-2.31.0_GA.txt
        /// as result we are receiving after affecting provided url property (its last segment).
        /// </summary>
        /// <param name="url"></param>
        private void SetFileName(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // Only the text after the last slash is kept. For example, a/b/app.txt gives
                // updatesFileName app.txt and aiuFileName app.aiu, while a URL ending in a slash
                // gives two empty names.
                string[] urlString = url.Split(new Char[] { '/' });
                updatesFileName = urlString[urlString.Length - 1];
                // Replace is case-sensitive and changes every .txt occurrence, so a name without
                // .txt is used unchanged as the .aiu name.
                aiuFileName = urlString[urlString.Length - 1].Replace(".txt", ".aiu");
            }
        }

        #region Methods
        public string Read(string Key, string Section = "General")
        {
            StringBuilder RetVal = new StringBuilder(255);
            // A null section falls back to a section literally named updater.exe. Values longer
            // than the 255-character buffer are truncated.
            GetPrivateProfileString(Section ?? "updater.exe", Key, "", RetVal, 255, iniPath);
            return RetVal.ToString();
        }

        public bool KeyExists(string Key, string Section = "General")
        {
            return Read(Key, Section).Length > 0;
        }

        public bool HasIniFile
            => _hasIniFile;
        #endregion
    }
}
