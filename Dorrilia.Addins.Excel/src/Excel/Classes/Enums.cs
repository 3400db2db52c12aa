using System.ComponentModel;

namespace Dorrilia.Addins.Excel.Classes
{
    /// <summary>
    /// Keeps track of what step the user is on in the refresh wizard
    /// </summary>
    public enum ConnectionWizardSteps
    {
        /// <summary>
        /// Represents the Connection Details Step
        /// </summary>
        [Description("Connection")]
        Connection = 1,
        /// <summary>
        /// Represents the Pivot and Filter step
        /// </summary>
        [Description("Pivot & Filter")]
        Pivot = 2
    }

    /// <summary>
    /// Keeps track of what step the user is on in the Pivot and Filter wizard
    /// </summary>
    public enum PivotAndFilterSteps
    {
        /// <summary>
        /// Represents the Pivot and Filter Step
        /// </summary>
        [Description("Pivot & Filter")]
        Pivot = 1
    }
}
