namespace Dorrilia.Addins.Excel.Import.States
{
    /// <summary>
    /// Denotes what step of the data retrieval and population has taken place.
    /// </summary>
    public enum ImportStep
    {
        /// <summary>
        /// No Step selected
        /// </summary>
        None,
        /// <summary>
        /// The server query is being called
        /// </summary>
        CallingServer,
        /// <summary>
        /// The result from the server is being processed
        /// </summary>
        ProcessingResult,
        /// <summary>
        /// The data labels are being pasted into Excel
        /// </summary>
        InsertLabels,
        /// <summary>
        /// The data values are being pasted into Excel
        /// </summary>
        InsertValues,
        /// <summary>
        /// The line item names are being cached to allow saving back to the server
        /// </summary>
        InsertWritables,
        /// <summary>
        /// The formatting information is being applied to Excel
        /// </summary>
        InsertFormats,
        /// <summary>
        /// The process is done in Excel
        /// </summary>
        Done
    }
}
