using System.Collections.Generic;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// The file system calls the settings classes make, behind an interface.
    /// </summary>
    public interface IFileIoProxy
    {
        bool Exists(string fileName);
        void CreateDirectory(string directoryName);
        IEnumerable<string> GetSubdirectories(string directoryName);
        string GetDirectoryName(string path);
    }
}
