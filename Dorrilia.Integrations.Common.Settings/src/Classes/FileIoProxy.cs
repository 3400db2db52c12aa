/*
 * Passes each IFileIoProxy call straight to the matching System.IO method, adding no checks or
 * error handling of its own.
 */
using System.Collections.Generic;
using System.IO;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class FileIoProxy : IFileIoProxy
    {
        public bool Exists(string fileName) => File.Exists(fileName);

        public void CreateDirectory(string directoryName) => Directory.CreateDirectory(directoryName);

        /// <summary>
        /// Returns the full paths of the subdirectories, as Directory.GetDirectories does.
        /// </summary>
        public IEnumerable<string> GetSubdirectories(string directoryName) => Directory.GetDirectories(directoryName);

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);
    }
}
