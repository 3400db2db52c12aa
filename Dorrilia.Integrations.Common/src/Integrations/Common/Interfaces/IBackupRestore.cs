/*
 * Contract for restoring a backup and reporting the restored file's path.
 */
namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IBackupRestore
    {
        bool TryRestoreBackup(string fileBackupPath, out string filePath);
    }
}
