using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when the operation on the Worksheet fails due to worksheet protection.
    /// </summary>
    public class WorkSheetLockedException : Exception
    {
        /// <summary>
        /// Lets callers report which sheet blocked the operation.
        /// </summary>
        public string SheetName { get; }

        public WorkSheetLockedException(string name) : base(
            $"Worksheet with the name '{name}' has been protected for editing by user.")
        {
            SheetName = name;
        }
    }
}
