namespace Dorrilia.Office.ClientLibrary.Interfaces
{
    /// <summary>
    /// Dialog box to track progress of user actions
    /// </summary>
    public interface IProgressDialog
    {
        /// <summary>
        /// This is the text shown to the user while progress runs.
        /// </summary>
        string NotificationText { get; set; }
        bool ShowCancel { get; set; }


        /// <summary>
        /// Each call advances CurrentValue by the current increment.
        /// </summary>
        void IncrementProgress();
        /// <summary>
        /// Builders change this for per-row steps and then restore the previous value.
        /// </summary>
        void SetIncrementAmount(double newIncrement);
        /// <summary>
        /// The member name is used as it stands. This is the amount each IncrementProgress adds.
        /// </summary>
        double IncrementAmmount { get; }
        double CurrentValue { get; }
        double Cap { get; }
        void CompleteProgress();
    }
}
