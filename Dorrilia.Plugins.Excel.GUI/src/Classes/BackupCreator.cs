/*
 * Makes and restores side-by-side copies of a file whose backup name carries "_backup" before the
 * extension. Failures are reported as a false result rather than an exception. BackupRestore
 * recovers the original path by removing that suffix, so it refuses any file whose name lacks it.
 */
using System;
using System.IO;
using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    /// <summary>
    /// Copies a workbook file to "name_backup.ext" beside it.
    /// </summary>
    public class BackupCreator : IBackupCreator
    {
        public const string DefaultSuffix = "_backup";

        /// <summary>
        /// Overwrites an existing backup. On the four listed exception types it returns false with
        /// fileBackupPath left null; any other exception propagates to the caller.
        /// </summary>
        public bool TryCreateBackup(string filePath, out string fileBackupPath)
        {
            fileBackupPath = null;
            try
            {
                var backupPath = AppendDefaultSuffixToFileName(filePath);
                File.Copy(filePath, backupPath, true);
                fileBackupPath = backupPath;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Example: C:\Books\Plan.xlsx gives C:\Books\Plan_backup.xlsx. A bare file name has an
        /// empty directory, so the result is just Plan_backup.xlsx.
        /// </summary>
        public string AppendDefaultSuffixToFileName(string fileName) =>
            Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty,
                Path.GetFileNameWithoutExtension(fileName) + DefaultSuffix + Path.GetExtension(fileName));
    }

    /// <summary>
    /// Copies a backup made by <see cref="BackupCreator"/> back over the original file.
    /// </summary>
    public class BackupRestore : IBackupRestore
    {
        public bool TryRestoreBackup(string fileBackupPath, out string filePath)
        {
            filePath = null;
            var name = Path.GetFileNameWithoutExtension(fileBackupPath) ?? string.Empty;
            // The suffix test ignores case, so Plan_BACKUP.xlsx is restored to Plan.xlsx.
            if (!name.EndsWith(BackupCreator.DefaultSuffix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var originalPath = Path.Combine(Path.GetDirectoryName(fileBackupPath) ?? string.Empty,
                    name.Substring(0, name.Length - BackupCreator.DefaultSuffix.Length) + Path.GetExtension(fileBackupPath));
                // Overwrites the original when it exists. If the copy fails, filePath stays null.
                File.Copy(fileBackupPath, originalPath, true);
                filePath = originalPath;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }
    }
}
