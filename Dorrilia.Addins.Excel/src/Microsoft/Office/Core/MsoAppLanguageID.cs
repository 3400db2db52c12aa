using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// This enum is type-equivalent to the Office enum of the same name through the library GUID
    /// and full name. Both strings must match exactly or the types stop unifying. The numbers are
    /// sent over COM as they stand. Keep them fixed and never renumber.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoAppLanguageID")]
    public enum MsoAppLanguageID
    {
        /// <summary>
        /// Install Language ID
        /// </summary>
        msoLanguageIDInstall = 1,
        /// <summary>
        /// User Interface Language ID
        /// </summary>
        msoLanguageIDUI = 2,
        /// <summary>
        /// Help Language ID
        /// </summary>
        msoLanguageIDHelp = 3,
        /// <summary>
        /// Execution mode Language ID
        /// </summary>
        msoLanguageIDExeMode = 4,
        /// <summary>
        /// Previous User Interface Language ID
        /// </summary>
        msoLanguageIDUIPrevious = 5
    }
}
