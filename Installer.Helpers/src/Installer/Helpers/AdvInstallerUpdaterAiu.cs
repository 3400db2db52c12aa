/*
 * Reads the Update section of an update descriptor file next to the executing assembly into
 * read-only properties, using the Win32 profile-string reader. The constructor builds the file
 * path once. Then, for each known key, it checks KeyExists and calls Read only if that passes, so
 * a missing or empty key leaves its property null. Read and KeyExists stay public and use the same
 * stored path.
 */
using Installer.Helpers.Interfaces;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Installer.Helpers
{
    public class AdvInstallerUpdaterAiu: IAdvInstallerUpdaterAiu
    {
        #region Fields
        /// <summary>
        /// Full path of the descriptor file. Only the constructor sets it, and it stays null when
        /// the constructor returns early.
        /// </summary>
        string path;
        #endregion

        /// <summary>
        /// Custom API method for handling attributes from INI file...
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        #region Properties
        public string updaterLocation { get; }
        public string Name { get; }
        public string ProductVersion { get; }
        public string URL { get; }
        public string Size { get; }
        public string MD5 { get; }
        public string ServerFileName { get; }
        public string Flags { get; }
        public string Version { get; }
        public string Description { get; }
        #endregion

        #region Constructors
        public AdvInstallerUpdaterAiu(string AUIfullName)
        {
            // A null or empty name skips all reading, so every property stays null, including
            // updaterLocation.
            if (string.IsNullOrEmpty(AUIfullName))
            {
                // do nothing...
                return;
            }
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            updaterLocation = Path.GetDirectoryName(uri.LocalPath);
            // If the given name is already rooted, Path.Combine returns it unchanged and the
            // assembly directory is ignored.
            path = Path.Combine(updaterLocation, AUIfullName);
            if (KeyExists("Name", "Update"))
            {
                Name = Read("Name", "Update");
            }
            if (KeyExists("ProductVersion", "Update"))
            {
                ProductVersion = Read("ProductVersion", "Update");
            }
            if (KeyExists("Size", "Update"))
            {
                Size = Read("Size", "Update");
            }
            if (KeyExists("MD5", "Update"))
            {
                MD5 = Read("MD5", "Update");
            }
            if (KeyExists("ServerFileName", "Update"))
            {
                ServerFileName = Read("ServerFileName", "Update");
            }
            if (KeyExists("Flags", "Update"))
            {
                Flags = Read("Flags", "Update");
            }
            if (KeyExists("URL", "Update"))
            {
                URL = Read("URL", "Update");
            }
            if (KeyExists("Version", "Update"))
            {
                Version = Read("Version", "Update");
            }
            if (KeyExists("Description", "Update"))
            {
                Description = Read("Description", "Update");
            }
        }
        #endregion

        #region Methods

        public string Read(string Key, string Section = "Update")
        {
            // Values longer than the 255-character buffer come back truncated. An absent key or
            // file yields the empty default.
            StringBuilder RetVal = new StringBuilder(255);
            GetPrivateProfileString(Section ?? "updater.exe", Key, "", RetVal, 255, path);
            return RetVal.ToString();
        }

        public bool KeyExists(string Key, string Section = "Update")
        {
            // A key that exists with an empty value is treated as missing.
            return Read(Key, Section).Length > 0;
        }
        #endregion
    }
}
