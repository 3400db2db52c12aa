using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when the operation on the Workbook structure fails due to workbook protection.
    /// </summary>
    public class WorkBookLockedException : Exception
    {
        /// <summary>
        /// Sheet name is kept for callers though the message does not include it.
        /// </summary>
        public string SheetName { get; }

        public WorkBookLockedException(string name) : base(
            $"Workbook structure has been protected for editing by user.")
        {
            // The name given is stored even though the workbook, not the sheet, is locked.
            SheetName = name;
        }
    }
}
