/*
 * Contract for copying a file to a backup and naming backup files.
 */
namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IBackupCreator
    {
        bool TryCreateBackup(string filePath, out string fileBackupPath);

        string AppendDefaultSuffixToFileName(string fileName);
    }
}
